// Stand-in for the Unity engine: AnimationCurve and Keyframe, Hermite curves through keys with in/out tangents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		float m_Time;
		float m_Value;
		float m_InTangent;
		float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
		}

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_keys.Count; i++)
			{
				if (m_keys[i].time == key.time)
				{
					return -1;
				}
			}
			int index = 0;
			while (index < m_keys.Count && m_keys[index].time < key.time)
			{
				index++;
			}
			m_keys.Insert(index, key);
			return index;
		}

		// A key added by time and value gets smooth tangents from its neighbours.
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index < 0 || m_keys.Count < 2)
			{
				return index;
			}
			float slope;
			if (index == 0)
			{
				slope = Slope(m_keys[0], m_keys[1]);
			}
			else if (index == m_keys.Count - 1)
			{
				slope = Slope(m_keys[index - 1], m_keys[index]);
			}
			else
			{
				slope = (Slope(m_keys[index - 1], m_keys[index]) + Slope(m_keys[index], m_keys[index + 1])) * 0.5f;
			}
			m_keys[index] = new Keyframe(time, value, slope, slope);
			return index;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dt = b.time - a.time;
			return dt != 0f ? (b.value - a.value) / dt : 0f;
		}

		public float Evaluate(float time)
		{
			int count = m_keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			// Outside the first and last keys the end value is always held, unlike Unity, where
			// the curve's preWrapMode and postWrapMode can also loop or ping-pong it.
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			if (time >= m_keys[count - 1].time)
			{
				return m_keys[count - 1].value;
			}
			int i = 0;
			while (i < count - 2 && time >= m_keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_keys[i];
			Keyframe k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
