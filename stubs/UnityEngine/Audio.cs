// Stand-in for the Unity engine: audio sources, clips and the listener; nothing is heard, but a source plays its clip through in game time.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Seconds of sound; the host sets it when it makes a clip.
		public float length { get; set; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class AudioSource : Behaviour
	{
		private bool m_playing;
		private float m_position;
		private float m_stamp;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		// Seconds into the clip; a clip that is not looped stops at its end.
		private float Position()
		{
			float position = m_position;
			if (m_playing)
			{
				position += Mathf.Max(0f, Time.time - m_stamp) * Mathf.Abs(pitch);
			}
			return position;
		}

		private bool ReachedEnd()
		{
			return clip == null || (!loop && Position() >= clip.length);
		}

		public bool isPlaying
		{
			get { return m_playing && enabled && gameObject.activeInHierarchy && !ReachedEnd(); }
		}

		public float time
		{
			get
			{
				if (clip == null || (m_playing && ReachedEnd()))
				{
					return 0f;
				}
				float position = Position();
				return loop && clip.length > 0f ? position % clip.length : position;
			}
			set
			{
				m_position = Mathf.Max(0f, value);
				m_stamp = Time.time;
			}
		}

		public void Play()
		{
			if (isPlaying || ReachedEnd())
			{
				m_position = 0f;
			}
			m_stamp = Time.time;
			m_playing = clip != null;
		}

		public void Stop()
		{
			m_playing = false;
			m_position = 0f;
		}
	}
}
