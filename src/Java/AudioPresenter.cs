/*
 * Plays sound through a Unity AudioSource that each presenter adds to the GameObject it is built
 * for. setSound stores a MediaResource and copies its AudioClip onto the source. play, pause and
 * stop return without acting until both the source and a resource exist. setAttribute turns
 * integer attribute codes into source priority, volume and loop settings, or keeps them in fields.
 * A loop count of -1 switches play from one-shot playback to the source's looping Play.
 */
using Java;
using UnityEngine;

namespace Java
{
	public class AudioPresenter
	{
		public const int ATTR_SYNC_OFF = 0;

		public const int ATTR_SYNC_ON = 1;

		public const int AUDIO_PLAYING = 1;

		public const int MIN_PRIORITY = 1;

		public const int PRIORITY = 1;

		public const int SYNC_MODE = 2;

		public const int AUDIO_STOPPED = 2;

		public const int AUDIO_COMPLETE = 3;

		public const int TRANSPOSE_KEY = 3;

		public const int SET_VOLUME = 4;

		public const int AUDIO_SYNC = 4;

		public const int NORM_PRIORITY = 5;

		public const int CHANGE_TEMPO = 5;

		public const int AUDIO_PAUSED = 5;

		public const int LOOP_COUNT = 6;

		public const int AUDIO_RESTARTED = 6;

		public const int AUDIO_LOOPED = 7;

		public const int MAX_OPTION_ATTR = 255;

		public const int MAX_PRIORITY = 10;

		public const int MIN_OPTION_ATTR = 128;

		protected const int MAX_VENDOR_ATTR = 127;

		protected const int MAX_VENDOR_AUDIO_EVENT = 127;

		protected const int MIN_VENDOR_ATTR = 64;

		protected const int MIN_VENDOR_AUDIO_EVENT = 64;

		private MediaResource m_resource;

		private AudioSource m_audio;

		private int m_tempo;

		private int m_sync;

		private int m_transpose;

		private int m_loopCount;

		protected AudioPresenter(GameObject gameObject)
		{
			this.m_resource = null;
			// A new AudioSource is added on every construction, so two presenters for one
			// GameObject drive two separate sources.
			this.m_audio = gameObject.AddComponent<AudioSource>();
		}

		public Audio3D getAudio3D()
		{
			Log.incompletion("getAudio3D");
			return null;
		}

		public static AudioPresenter getAudioPresenter(GameObject gameObject)
		{
			return AudioPresenter.getAudioPresenter(gameObject, 0);
		}

		public static AudioPresenter getAudioPresenter(GameObject gameObject, int port)
		{
			AudioPresenter result = new AudioPresenter(gameObject);
			return result;
		}

		public static AudioTrackPresenter getAudioTrackPresenter()
		{
			Log.incompletion("getAudioTrackPresenter");
			return null;
		}

		public int getCurrentTime()
		{
			if (this.m_audio == null)
			{
				return 0;
			}
			// AudioSource.time is in seconds, and the cast truncates it, so 2.9 seconds reports 2.
			return (int)this.m_audio.time;
		}

		public MediaResource getMediaResource()
		{
			return this.m_resource;
		}

		public int getTotalTime()
		{
			if (this.m_resource == null)
			{
				return 0;
			}
			// Clip length in whole seconds, truncated; 0 when no sound has been set.
			return (int)this.m_resource.m_clip.length;
		}

		public void pause()
		{
			Log.incompletion("pause");
			if (this.m_audio == null)
			{
				return;
			}
			if (this.m_resource == null)
			{
				return;
			}
			this.m_audio.Pause();
		}

		public void play()
		{
			this.play(0);
		}

		public void play(int time)
		{
			if (this.m_audio == null)
			{
				return;
			}
			if (this.m_resource == null)
			{
				return;
			}
			// A call while the source is playing is ignored rather than restarting it.
			if (this.m_audio.isPlaying)
			{
				return;
			}
			// Loop count -1 has already set AudioSource.loop through setAttribute, so Play repeats
			// the source clip; any other count plays the resource clip once.
			if (this.m_loopCount == -1)
			{
				this.m_audio.Play();
			}
			else
			{
				this.m_audio.PlayOneShot(this.m_resource.m_clip);
			}
		}

		public void restart()
		{
		}

		public void setAttribute(int attr, int value)
		{
			int num = attr;
			// Codes match the constants PRIORITY 1, SYNC_MODE 2, TRANSPOSE_KEY 3, SET_VOLUME 4,
			// CHANGE_TEMPO 5 and LOOP_COUNT 6; other codes change nothing.
			switch (num)
			{
			case 5:
				Log.incompletion("CHANGE_TEMPO");
				this.m_tempo = value;
				break;
			case 1:
				this.m_audio.priority = value;
				break;
			case 2:
				Log.incompletion("SYNC_MODE");
				this.m_sync = value;
				break;
			case 3:
				Log.incompletion("TRANSPOSE_KEY");
				this.m_transpose = value;
				break;
			case 6:
				// Loop count is only taken while stopped; a value sent during playback is dropped.
				if (!this.m_audio.isPlaying)
				{
					this.m_loopCount = value;
					if (this.m_loopCount == -1)
					{
						this.m_audio.loop = true;
					}
					else
					{
						this.m_audio.loop = false;
					}
				}
				break;
			case 4:
				// Volume arrives as a percentage; float division turns 50 into 0.5, where integer
				// division would give 0.
				this.m_audio.volume = value / 100f;
				break;
			}
		}

		public void setData(MediaData data)
		{
			Log.incompletion("setData");
		}

		public void setMediaListener(MediaListener listener)
		{
			Log.incompletion("setMediaListener");
		}

		public void setSound(MediaSound sound)
		{
			this.m_resource = sound;
			this.m_audio.clip = this.m_resource.m_clip;
		}

		public void setSound(AudioClip clip)
		{
			this.m_resource = new MediaSound();
			// The raw clip is wrapped in a new MediaSound so that getTotalTime and the resource
			// checks in play and stop see a resource.
			this.m_resource.m_clip = clip;
			this.m_audio.clip = clip;
		}

		public void setSyncEvent(int channel, int key)
		{
			Log.incompletion("setSyncEvent");
		}

		public void stop()
		{
			if (this.m_audio == null)
			{
				return;
			}
			if (this.m_resource == null)
			{
				return;
			}
			this.m_audio.Stop();
		}
	}
}
