// Stand-in for the Unity engine: Rigidbody, moved by its velocity (and gravity) each fixed step by Physics.Step.
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal Vector3 m_velocity;
		internal bool m_sleeping;
		Vector3 m_angularVelocity;
		Vector3 m_force;
		Vector3 m_torque;
		float m_mass = 1f;
		float m_angularDrag = 0.05f;
		bool m_isKinematic;
		bool m_useGravity = true;
		int m_stillSteps;

		public Vector3 velocity
		{
			get { return m_velocity; }
			set
			{
				m_velocity = value;
				WakeUp();
			}
		}

		public Vector3 angularVelocity
		{
			get { return m_angularVelocity; }
			set
			{
				m_angularVelocity = value;
				WakeUp();
			}
		}

		public float mass
		{
			get { return m_mass; }
			set { m_mass = Math.Max(value, 1e-7f); }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}

		public bool useGravity
		{
			get { return m_useGravity; }
			set { m_useGravity = value; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set
			{
				transform.position = value;
				WakeUp();
			}
		}

		/// <summary>
		/// Sets the position at once in this stub, unlike Unity, which applies MovePosition during
		/// the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position)
		{
			this.position = position;
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		// Force and Acceleration act over the next step; Impulse and VelocityChange at once.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: m_force += force; break;
				case ForceMode.Acceleration: m_force += force * m_mass; break;
				case ForceMode.Impulse: m_velocity += force / m_mass; break;
				case ForceMode.VelocityChange: m_velocity += force; break;
			}
			WakeUp();
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
			m_force += force;
			m_torque += Vector3.Cross(position - transform.position, force);
			WakeUp();
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return m_velocity + Vector3.Cross(m_angularVelocity, worldPoint - transform.position);
		}

		public void Sleep()
		{
			m_sleeping = true;
			m_velocity = Vector3.zero;
			m_angularVelocity = Vector3.zero;
		}

		public bool IsSleeping()
		{
			return m_sleeping;
		}

		public void WakeUp()
		{
			m_sleeping = false;
			m_stillSteps = 0;
		}

		internal void Integrate(float dt, Vector3 gravity, float sleepVelocity, int stepsToSleep)
		{
			if (m_isKinematic || m_sleeping)
			{
				m_force = Vector3.zero;
				m_torque = Vector3.zero;
				return;
			}
			if (m_velocity.sqrMagnitude < sleepVelocity * sleepVelocity && m_angularVelocity.sqrMagnitude < sleepVelocity * sleepVelocity && m_force == Vector3.zero && m_torque == Vector3.zero)
			{
				if (++m_stillSteps >= stepsToSleep)
				{
					Sleep();
					return;
				}
			}
			else
			{
				m_stillSteps = 0;
			}
			m_velocity += m_force / m_mass * dt;
			if (m_useGravity)
			{
				m_velocity += gravity * dt;
			}
			// A unit-sized body: torque turns into spin as for a solid sphere of radius 0.5.
			m_angularVelocity += m_torque / (0.1f * m_mass) * dt;
			m_angularVelocity *= Mathf.Clamp01(1f - m_angularDrag * dt);
			m_force = Vector3.zero;
			m_torque = Vector3.zero;
			transform.position += m_velocity * dt;
			float spin = m_angularVelocity.magnitude;
			if (spin > 1e-6f)
			{
				transform.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, m_angularVelocity) * transform.rotation;
			}
		}
	}
}
