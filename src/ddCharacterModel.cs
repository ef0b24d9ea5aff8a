using UnityEngine;

/// <summary>
/// The visible part of a character: it holds the Animation, the renderers and the prop nodes.
/// </summary>
public class ddCharacterModel : MonoBehaviour
{
	/// <summary>Current speed over run speed, set by the walker each frame.</summary>
	public float SpeedNormalized;
}
