using UnityEngine;

/// <summary>
/// Sound effects. Nothing is audible here, so each one played is logged.
/// </summary>
public static class Sound
{
	public static void Play(AudioClip clip)
	{
		if (clip != null)
		{
			Debug.Log("Sound: " + clip.name);
		}
	}

	public static void Play(Sounds s)
	{
		Debug.Log("Sound: " + s);
	}
}
