// Stand-in for the Unity engine (UnityEngine): the asset and playback types without pictures or sound: legacy
// Animation (states whose time runs with the loop; a state stops at its clip's length), AnimationClip, AudioClip,
// AudioSource and TextAsset.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] => states.Find(s => s.name == name);
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName });
		}
		public AnimationClip GetClip(string name) => this[name]?.clip;

		// Stops the others; a state already playing is not rewound, like Unity.
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in states) if (s != state) s.Stop();
			state.enabled = true;
			return true;
		}
		public void Stop(string name) => this[name]?.Stop();
		public bool IsPlaying(string name) => this[name]?.enabled == true;

		void Update() { foreach (var s in states.ToArray()) if (s.enabled) s.Advance(Time.deltaTime); }
		internal override void Cloned() => states = states.ConvertAll(s => new AnimationState { clip = s.clip, name = s.name });
	}

	public sealed class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public bool enabled { get; set; }
		public float length => clip == null ? 0 : clip.length;

		internal void Stop() { enabled = false; time = 0; }
		internal void Advance(float dt)
		{
			time += dt;
			if (time >= length) Stop();
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AudioClip : Object { }

	// Plays nothing.
	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1;
		public void Play() { }
		public void Stop() { }
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { var s = Encoding.UTF8.GetString(bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
	}
}
