// Stand-in for the Unity engine: coroutines and what they can wait on (YieldInstruction, WaitForSeconds, AsyncOperation...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;

		internal AsyncOperation(bool done)
		{
			m_isDone = done;
		}

		public bool isDone
		{
			get { return m_isDone; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase
		{
			AfterUpdate,
			Fixed,
			EndOfFrame,
		}

		internal readonly MonoBehaviour m_owner;
		internal bool m_finished;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();

		internal Phase m_phase;
		int m_yieldFrame;
		bool m_yieldedAtEnd;
		int m_yieldFixedStep;
		float m_resumeTime;
		internal object m_waitOn;
		internal string m_methodName;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			m_finished = true;
			m_stack.Clear();
			m_owner.m_coroutines.Remove(this);
		}

		// Whether the coroutine may go on in the given pass of the frame.
		internal bool IsReady(Phase phase)
		{
			if (m_finished || phase != m_phase)
			{
				return false;
			}
			switch (phase)
			{
				case Phase.Fixed:
					return Engine.s_fixedStepCount > m_yieldFixedStep;
				case Phase.EndOfFrame:
					return Time.frameCount > m_yieldFrame || !m_yieldedAtEnd;
			}
			if (Time.frameCount <= m_yieldFrame)
			{
				return false;
			}
			if (m_waitOn == null)
			{
				return Time.time >= m_resumeTime;
			}
			Coroutine other = m_waitOn as Coroutine;
			if (other != null)
			{
				return other.m_finished;
			}
			AsyncOperation op = m_waitOn as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			PropertyInfo isDone = m_waitOn.GetType().GetProperty("isDone");
			return isDone == null || (bool)isDone.GetValue(m_waitOn, null);
		}

		// Runs the routine up to its next wait (or its end).
		internal void Advance()
		{
			while (!m_finished && m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_finished)
				{
					return;
				}
				if (!moved)
				{
					m_stack.Pop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					m_stack.Push(nested);
					continue;
				}
				Wait(current);
				return;
			}
			if (!m_finished)
			{
				Stop();
				Engine.ResumeWaiters(this);
			}
		}

		void Wait(object current)
		{
			m_yieldFrame = Time.frameCount;
			m_yieldedAtEnd = Engine.s_inEndOfFrame;
			m_yieldFixedStep = Engine.s_fixedStepCount;
			m_resumeTime = 0.0f;
			m_waitOn = null;
			m_phase = Phase.AfterUpdate;
			if (current is WaitForFixedUpdate)
			{
				m_phase = Phase.Fixed;
			}
			else if (current is WaitForEndOfFrame)
			{
				m_phase = Phase.EndOfFrame;
			}
			else if (current is WaitForSeconds)
			{
				m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds;
			}
			else if (current is Coroutine || current is AsyncOperation)
			{
				m_waitOn = current;
			}
			else if (current != null && current.GetType().GetProperty("isDone") != null)
			{
				// Any other yielded object that has an isDone property holds the coroutine until
				// that property reads true. Unity gives an object of a script's own class no such
				// wait: it resumes the coroutine after one frame.
				m_waitOn = current;
			}
		}
	}
}
