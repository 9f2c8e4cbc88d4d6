/*
 * Drives a location's population gauge and its evacuation and killing animations from its
 * GlobeLocationData. The population animation is used as a gauge: it is sampled at a time
 * proportional to the population and then stopped. Update does nothing until Init has supplied
 * data, and it also returns early while the parent culler is not rendering.
 */
using UnityEngine;

public class GlobeLocationPopulationWidget : MonoBehaviour 
{
		private Animation m_animation;
		private AnimationState m_animState;
		
		private GlobeLocationData m_data;
		
		private float m_invMaxPopulation = 1.0f;
		/// <summary>
		/// Starts at -1 so the first Update always samples the gauge.
		/// </summary>
		private float m_currentPopulation = -1.0f;
		
		private Animation m_evacuationAnimation;
		
		private AnimationState m_evacuationAnimState;
		
		private Animation m_killingAnimation;

		private AnimationState m_killingAnimState;
		
		private GlobeCulledObject m_culler;
		
		void Awake()
		{
				// Setup Population animation...
				m_animation = animation;
				m_animState = m_animation["PopulationLevel_Large"];
				m_animation.clip = m_animState.clip;
				m_animation.Stop();
				
				// Setup Evacuation animation...
				m_evacuationAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "PopIconScale");
				m_evacuationAnimState = m_evacuationAnimation["PopulationIcon_Evacuation"];
				m_evacuationAnimState.time = 0.0f;
				m_evacuationAnimation.Stop();
				
				// Setup Killing animation...
				m_killingAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "PopulationLevel_Background");
				m_killingAnimState = m_killingAnimation["PopulationLevel_Background"];
				m_killingAnimation.wrapMode = WrapMode.Loop;
				m_killingAnimation.Stop();
				
				m_culler = GameObjectUtils.FindComponentInParents(transform, typeof(GlobeCulledObject)) as GlobeCulledObject;
			
				// Start disabled...
				enabled = false;
		}
		
		public void Init( GlobeLocationData data )
		{
				m_data = data;
				// Cached reciprocal so Update multiplies instead of divides.
				m_invMaxPopulation = 1.0f / m_data.GetMaxPopulation();
				
				// Now we're ready to update...
				enabled = true;
		}

		void Update()
		{
				if(!m_culler.IsRendering())
						return;

				// The gauge is resampled only when the population changes.
				if(m_currentPopulation != m_data.GetCurrentPopulation())
				{
						m_currentPopulation = m_data.GetCurrentPopulation();
						float normalizedPop = m_currentPopulation * m_invMaxPopulation;
						
						m_animation.Play();
						// For example, population 500 with maximum 2000 gives 500 × 0.0005 = 0.25,
						// so the pose is taken a quarter of the way through the clip.
						m_animState.time = m_animation.clip.length * normalizedPop;
						m_animation.Sample();
						m_animation.Stop();
				}
				
				// Looping starts evacuation; switching to Once when evacuation ends lets the
				// current cycle finish and then stop, with no abrupt cut.
				if(!m_evacuationAnimation.isPlaying)
				{
						if(m_data.IsEvacuating())
						{
								m_evacuationAnimState.wrapMode = WrapMode.Loop;
								m_evacuationAnimation.Play();
						}
				}
				else
				{
						if(!m_data.IsEvacuating())
						{
								m_evacuationAnimState.wrapMode = WrapMode.Once;
						}
				}
				
				if(m_currentPopulation > 0.0f && m_data.IsInfected())
				{
						m_killingAnimation.wrapMode = WrapMode.Loop;
						m_killingAnimation.Play();
						
						// The raw population scales the speed. For example, population 2 at
						// infection level 0.5 gives 0.25 + 2 × 0.5 = 1.25.
						float speed = 0.25f + m_currentPopulation * m_data.GetInfectionLevel();
						m_killingAnimState.speed = speed;
				}
				else
				{
						// As with evacuation, Once lets the loop end after its current cycle.
						m_killingAnimation.wrapMode = WrapMode.Once;
				}
		}
}
