// Stand-in for the Unity engine: legacy Animation with its clips and states; nothing moves, but a state plays through its clip in game time.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		// Seconds of animation; the host sets it when it makes a clip.
		public float length { get; set; }
		public float frameRate { get; set; } = 30f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		private readonly Animation m_animation;
		private bool m_enabled;
		private float m_time;
		private float m_speed = 1f;
		private float m_stamp;
		private WrapMode m_wrapMode;

		internal AnimationState(Animation animation, string name, AnimationClip clip)
		{
			m_animation = animation;
			this.name = name;
			this.clip = clip;
			m_wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : animation.wrapMode;
		}

		// As Unity's tracked references: a state converts to true when there is one.
		public static implicit operator bool(AnimationState state)
		{
			return (object)state != null;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }

		public float length
		{
			get { return clip.length; }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set
			{
				Advance();
				m_wrapMode = value;
			}
		}

		public bool enabled
		{
			get
			{
				Advance();
				return m_enabled;
			}
			set
			{
				Advance();
				m_enabled = value;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				Advance();
				m_speed = value;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_time;
			}
			set
			{
				Advance();
				m_time = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Brings the state up to the present game time: an enabled state on a running Animation moves by speed;
		// Once (and Default) stops at the clip's end and rewinds, ClampForever holds the end, Loop and PingPong go on.
		internal void Advance()
		{
			float now = Time.time;
			if (m_enabled && m_animation.IsRunning())
			{
				m_time += Mathf.Max(0f, now - m_stamp) * m_speed;
				if (m_wrapMode == WrapMode.ClampForever)
				{
					m_time = Mathf.Clamp(m_time, 0f, length);
				}
				else if (m_wrapMode != WrapMode.Loop && m_wrapMode != WrapMode.PingPong
					&& ((m_speed >= 0f && m_time >= length) || (m_speed < 0f && m_time <= 0f)))
				{
					m_enabled = false;
					m_time = 0f;
				}
			}
			m_stamp = now;
		}

		internal void Stop()
		{
			Advance();
			m_enabled = false;
			m_time = 0f;
		}
	}

	public class Animation : Behaviour
	{
		private struct ClipEntry
		{
			public string name;
			public AnimationClip clip;
		}

		// States live per Animation object, built from its clip list; a copy of the component gets fresh states.
		private static readonly ConditionalWeakTable<Animation, List<AnimationState>> g_states = new ConditionalWeakTable<Animation, List<AnimationState>>();

		private ClipEntry[] m_clips = new ClipEntry[0];
		private AnimationClip m_clip;
		private WrapMode m_wrapMode;

		// The default clip; it is one of the animation's clips.
		public AnimationClip clip
		{
			get { return m_clip; }
			set
			{
				m_clip = value;
				if (value != null && GetClip(value.name) == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		// Setting it sets every state's wrap mode and the mode of clips added later.
		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set
			{
				m_wrapMode = value;
				foreach (AnimationState state in States())
				{
					state.wrapMode = value;
				}
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in States())
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		internal bool IsRunning()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		private List<AnimationState> States()
		{
			List<AnimationState> states;
			if (!g_states.TryGetValue(this, out states))
			{
				states = new List<AnimationState>();
				foreach (ClipEntry entry in m_clips)
				{
					states.Add(new AnimationState(this, entry.name, entry.clip));
				}
				g_states.AddOrUpdate(this, states);
			}
			return states;
		}

		public AnimationClip GetClip(string name)
		{
			foreach (ClipEntry entry in m_clips)
			{
				if (entry.name == name)
				{
					return entry.clip;
				}
			}
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> states = States();
			List<ClipEntry> clips = new List<ClipEntry>(m_clips);
			clips.RemoveAll(e => e.name == newName);
			states.RemoveAll(s => s.name == newName);
			clips.Add(new ClipEntry { name = newName, clip = clip });
			states.Add(new AnimationState(this, newName, clip));
			m_clips = clips.ToArray();
		}

		// A new clip made of the frames firstFrame..lastFrame of the given clip.
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AnimationClip part = new AnimationClip();
			part.name = newName;
			part.frameRate = clip.frameRate;
			part.wrapMode = clip.wrapMode;
			part.length = Mathf.Max(0, lastFrame - firstFrame) / clip.frameRate;
			AddClip(part, newName);
		}

		public bool Play()
		{
			return m_clip != null && Play(m_clip.name);
		}

		// Starts the state from its current time and stops the others.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in States())
			{
				if (state != target)
				{
					state.Stop();
				}
			}
			target.enabled = true;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		// Nothing is blended here: the other states stop at once.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState state in States())
			{
				state.Stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in States())
			{
				state.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.time = 0f;
			}
		}

		// Would pose the object at the states' current times; there is no pose here.
		public void Sample()
		{
			foreach (AnimationState state in States())
			{
				state.Advance();
			}
		}
	}
}
