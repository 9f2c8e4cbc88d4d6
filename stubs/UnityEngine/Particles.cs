// Stand-in for the Unity engine: particle emitters and systems; they keep their switches and simulate no particles.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;

		// No particles are simulated, so there are none to clear.
		public void ClearParticles()
		{
		}
	}

	public class ParticleSystem : Component
	{
		// No particles are simulated, so there is nothing to stop emitting.
		public void Stop()
		{
		}
	}
}
