// Stand-in for the Unity engine: sound. There is no sound output here; a source keeps what it was
// asked to play and for how long, so the game's requests can be followed.
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Length in seconds, from a WAV file's header (0 for other kinds).</summary>
		public float length { get; private set; }

		internal static AudioClip FromFile(string file)
		{
			AudioClip clip = new AudioClip();
			byte[] d = File.ReadAllBytes(file);
			if (d.Length >= 44 && d[0] == 'R' && d[8] == 'W') {
				int byteRate = BitConverter.ToInt32(d, 28);
				for (int p = 12; p + 8 <= d.Length; p += 8 + BitConverter.ToInt32(d, p + 4)) {
					if (d[p] == 'd' && d[p + 1] == 'a' && d[p + 2] == 't' && d[p + 3] == 'a' && byteRate > 0) {
						clip.length = BitConverter.ToInt32(d, p + 4) / (float)byteRate;
						break;
					}
				}
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public int priority = 128;
		AudioClip playing;
		float startedAt = -1f, pausedAt;

		public bool isPlaying => playing != null && (loop && playing == clip || Time.realtimeSinceStartup - startedAt < playing.length);

		public float time => startedAt < 0 ? pausedAt : Time.realtimeSinceStartup - startedAt;

		public void Play()
		{
			playing = clip;
			startedAt = Time.realtimeSinceStartup - pausedAt;
			pausedAt = 0;
		}

		public void PlayOneShot(AudioClip shot)
		{
			playing = shot;
			startedAt = Time.realtimeSinceStartup;
		}

		public void Pause()
		{
			pausedAt = time;
			playing = null;
			startedAt = -1f;
		}

		public void Stop()
		{
			playing = null;
			startedAt = -1f;
			pausedAt = 0;
		}
	}
}
