// Stand-in for the Unity engine (UnityEngine): the asset and playback types without pictures or sound: legacy
// Animation (states whose time runs with the loop and stops at the clip's length unless it loops), AnimationClip,
// AudioClip, AudioSource, Texture, Texture2D and TextAsset.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name] => states.Find(s => s.name == name);
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName, owner = this });
		}
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public int GetClipCount() => states.Count;
		public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

		public bool Play() => clip != null && (this[clip.name] != null || Add(clip)) && Play(clip.name);
		bool Add(AnimationClip c) { AddClip(c, c.name); return true; }
		// Stops the others; a state already playing is not rewound, like Unity.
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in states) if (s != state) s.Stop();
			state.enabled = true;
			return true;
		}
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void Stop() { foreach (var s in states) s.Stop(); }
		public void Stop(string name) => this[name]?.Stop();
		public bool IsPlaying(string name) => this[name]?.enabled == true;
		public bool isPlaying => states.Exists(s => s.enabled);

		void Update() { foreach (var s in states.ToArray()) if (s.enabled) s.Advance(Time.deltaTime); }
		internal override void Cloned()
		{
			states = states.ConvertAll(s => new AnimationState { clip = s.clip, name = s.name, owner = this, speed = s.speed, explicitMode = s.explicitMode });
		}
	}

	public sealed class AnimationState
	{
		internal Animation owner;
		internal WrapMode explicitMode;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1;
		public bool enabled { get; set; }
		public float length => clip == null ? 0 : clip.length;
		public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
		// The state's own mode, else the clip's, else the Animation's; Default means Once.
		public WrapMode wrapMode
		{
			get
			{
				var m = explicitMode != WrapMode.Default ? explicitMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
				return m == WrapMode.Default ? WrapMode.Once : m;
			}
			set => explicitMode = value;
		}

		internal void Stop() { enabled = false; time = 0; }
		// Looping states keep counting time past the length, as Unity's do.
		internal void Advance(float dt)
		{
			time += dt * speed;
			if (time < length) return;
			if (wrapMode == WrapMode.ClampForever) time = length;
			else if (wrapMode == WrapMode.Once) Stop();
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// Plays nothing; keeps isPlaying true for the clip's length (or until Stop when it loops).
	public class AudioSource : Behaviour
	{
		float played;
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool isPlaying => playing;
		public void Play() { if (clip != null) { playing = true; played = 0; } }
		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		void Update()
		{
			played += Time.deltaTime;
			if (playing && !loop && (clip == null || played >= clip.length)) playing = false;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { var s = Encoding.UTF8.GetString(bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
	}
}
