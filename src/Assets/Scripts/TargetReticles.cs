using System.Collections.Generic;
using UnityEngine;

// Basic class to display and animte a set of glowing Target Reticules around the current targets of interest
class TargetReticles : MonoBehaviour
{
	public Camera		m_hudCamera;
	public GameObject	m_reticlePrefab;

	struct ReticleAnim
	{
		public GameObject	m_reticle;
		public Transform	m_target;
	}

	/// <summary>
	/// This capacity of 5 sets both the pool size built in Awake and the most targets AddTarget
	/// will queue at once.
	/// </summary>
	private List<GameObject>	m_reticlePool	= new List<GameObject>(5);
	private List<ReticleAnim>	m_animQueue		= new List<ReticleAnim>(5);
	private List<ReticleAnim>	m_playingAnims	= new List<ReticleAnim>(5);
    private float               m_playTimer;

	// --------------------------------------
	private static TargetReticles	g_instance			= null;

	void Awake()
	{
		g_instance = this;

		// Create enough reticles for all possible targets, usually 5... So the player
		// can always see all targets at the same time if need be
		for (int i = 0; i < m_reticlePool.Capacity; i++)
		{
			GameObject reticle = Instantiate(m_reticlePrefab) as GameObject;

			reticle.transform.parent = transform.parent;

			// Set target reticule layers to the HUD layer
			GameObjectUtils.SetLayersRecursive(reticle.transform, LayerMask.NameToLayer("HUD"));
			reticle.SetActiveRecursively(false);
			m_reticlePool.Add(reticle);
		}
	}

	// --------------------------------------
	void Update()
	{
		// Update animations
		for (int i = m_playingAnims.Count-1; i >= 0; i--)
		{
			ReticleAnim anim = m_playingAnims[i];

			if (anim.m_target == null)
			{
				anim.m_reticle.SetActiveRecursively(false);
				m_playingAnims.RemoveAt(i);
				continue;
			}

			if (anim.m_reticle.GetComponent<Animation>().isPlaying)
			{
				// Update position... (convert fro world to screen)
				Vector3 screenPos = Camera.mainCamera.WorldToScreenPoint(anim.m_target.transform.position);
				anim.m_reticle.transform.position = m_hudCamera.ScreenToWorldPoint(screenPos);
			}
			else 
			{
                if (anim.m_target.gameObject.active)
                {
					EndTargetAnim(anim);
				}
			}
		}

		if (m_animQueue.Count > 0)
		{
            m_playTimer -= Time.deltaTime;
			if (m_animQueue.Count > 0 && m_playTimer <= 0.0f)
			{
				if (m_animQueue[0].m_reticle != null)
				{
					m_animQueue[0].m_reticle.SetActiveRecursively(true);
					m_animQueue[0].m_reticle.GetComponent<Animation>().Play();
					m_playingAnims.Add(m_animQueue[0]);
				}
				else
				{
					Debug.LogWarning("NULL reticule");
				}

				m_animQueue.RemoveAt(0);

				// Queued reticles start 0.2 seconds apart. With an empty queue the timer is held
				// at zero, so the next entry moves to playing on the first Update after it is
				// queued.
				m_playTimer = 0.2f;
			}
		}
        else
        {
            m_playTimer = 0.0f;
        }
	}

	// --------------------------------------
	public void AddTarget(Transform target)
	{
		// No queued so far
		if (m_animQueue.Count < m_animQueue.Capacity)
		{
			ReticleAnim anim = new ReticleAnim();
			
			// Find a free reticule
			foreach (GameObject reticle in m_reticlePool)
			{
				Animation a = reticle.GetComponent<Animation>();
				// A reticle is free only if its animation has stopped and no queued entry has
				// claimed it. If none is free, the entry is queued with a null reticle, and Update
				// logs it and drops it.
				if (!a.isPlaying && !m_animQueue.Exists(q => q.m_reticle == reticle))
				{
					anim.m_reticle	= reticle;
					break;
				}
			}
			
			// Play this now if nothing else queued
			if (m_animQueue.Count == 0 && anim.m_reticle != null)
			{
				anim.m_reticle.SetActiveRecursively(true);
				anim.m_reticle.GetComponent<Animation>().Play();
			}
			anim.m_target	= target;
			m_animQueue.Add(anim);
		}
	}

	// --------------------------------------
	// Remove any playing reticules for this target
	// --------------------------------------
	public void RemoveTarget(Transform target)
	{
		RemoveTargetFromList(target, m_playingAnims);
		RemoveTargetFromList(target, m_animQueue);

		// ...and un-hide it's children if required
		Transform shadNode	= target.FindChild("BlobShadow");
		Transform icon		= target.FindChild("TargetIcon");

		if (shadNode != null)
		{
			shadNode.GetComponent<MeshRenderer>().enabled = true;
		}
		if (icon != null)
		{
			GameObjectUtils.ToggleRendering(icon, false);
		}
	}

	// --------------------------------------
	// Animation manager
	// --------------------------------------
	void RemoveTargetFromList(Transform target, List<ReticleAnim> list)
	{
		// Find any playing animation with this target
		foreach (ReticleAnim anim in list)
		{
			if (anim.m_target == target)
			{
				anim.m_reticle.SetActiveRecursively(false);
				// Removing inside foreach is only safe because the loop breaks straight after.
				// Only the first matching entry is removed.
				list.Remove(anim);
				break;
			}
		}
	}

	// --------------------------------------
	// End any animation for this target
	void EndTargetAnim(ReticleAnim anim)
	{
		// Hide any targeting images on the target
		Transform shadNode	= anim.m_target.FindChild("BlobShadow");
		Transform icon		= anim.m_target.FindChild("TargetIcon");

		if (shadNode != null)
		{
			MeshRenderer mr = shadNode.GetComponent<MeshRenderer>();
			mr.enabled = false;
		}
		if (icon != null)
		{
			GameObjectUtils.ToggleRendering(icon, true);
		}

		// Hide target reticule
		anim.m_reticle.SetActiveRecursively(false);
		m_playingAnims.Remove(anim);
	}

	// --------------------------------------

	public static TargetReticles Instance() { return g_instance; }
}
