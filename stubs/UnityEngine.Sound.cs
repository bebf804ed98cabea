// Stand-in for the Unity engine (UnityEngine): audio. A source plays by moving its time forward with the frames;
// clips hold only their length.
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public static class AudioSettings
	{
		public static double dspTime => Engine.clock;
	}

	public sealed class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> playing = new List<AudioSource>();
		float timeValue;
		bool paused;
		double scheduledAt = -1;

		public AudioClip clip { get; set; }
		public float panStereo { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;

		public float time
		{
			get => timeValue;
			set => timeValue = Mathf.Clamp(value, 0f, clip is null ? 0f : clip.length);
		}

		public void Play() => Begin(-1);
		public void PlayScheduled(double time) => Begin(time);

		void Begin(double at)
		{
			if (clip is null) return;
			scheduledAt = at;
			paused = false;
			if (!playing.Contains(this)) playing.Add(this);
		}

		public void Pause() => paused = true;
		public void UnPause() => paused = false;

		public void Stop()
		{
			playing.Remove(this);
			paused = false;
			scheduledAt = -1;
			timeValue = 0;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		// One frame of play: a scheduled start waits for its dsp time; the end of the clip stops the source.
		internal void Tick()
		{
			if (destroyed || clip is null) { playing.Remove(this); return; }
			if (paused) return;
			float step = Engine.FrameSeconds;
			if (scheduledAt >= 0)
			{
				if (Engine.clock < scheduledAt) return;
				step = (float)(Engine.clock - scheduledAt);
				scheduledAt = -1;
			}
			timeValue += step * pitch;
			if (timeValue >= clip.length) Stop();
		}
	}
}
