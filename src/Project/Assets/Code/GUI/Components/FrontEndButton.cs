/*
 * Touchable front-end button. On start it makes sure it has a trigger box collider, sized to its
 * text or mesh. It plays an idle clip while enabled and a hold clip while touched. On release it
 * sends its own name to the parent as an OnButtonPressed message. A press only counts if
 * BeginTouch ran first. ForceEndTouch returns to idle without sending the message.
 */
using UnityEngine;

public class FrontEndButton : MonoBehaviour
{
	public AnimationClip m_idleClip = null;
	public AnimationClip m_holdClip = null;
	
	private Animation m_animation = null;
	private SpriteText m_spriteText = null;
	private Mesh m_boxMesh = null;
	private bool m_touchActive = false;
	
	
	void Start()
	{
		m_spriteText = GetComponent<SpriteText>();
		m_boxMesh = GetComponent<MeshFilter>().mesh;
		
		if(collider == null)
		{
			gameObject.AddComponent(typeof(BoxCollider));
			UpdateCollider();
		}
	}
	
	public void OnEnable()
	{
		gameObject.SetActiveRecursively(true);
		
		// The Animation is looked up once, on the first enable, because Unity runs OnEnable before
		// Start.
		if(!m_animation)
		{
			m_animation = GetComponentInChildren<Animation>();
			if(m_animation)
			{
				// Clips are registered under their own names so that Play can find them by name.
				// The GetClip check stops a clip being added twice across repeated enables.
				if(m_idleClip && m_animation.GetClip(m_idleClip.name) == null) m_animation.AddClip(m_idleClip, m_idleClip.name);
				if(m_holdClip && m_animation.GetClip(m_holdClip.name) == null) m_animation.AddClip(m_holdClip, m_holdClip.name);
			}
		}
		
		if(m_animation && m_idleClip)
		{
			m_animation.Stop();
			m_animation.Play(m_idleClip.name);
		}
	}
	
	private void UpdateCollider()
	{
		if(!(collider is BoxCollider))
			return;
		
		BoxCollider boxCollider = (BoxCollider)collider;
		if(m_spriteText != null)
		{
			m_spriteText.UpdateMesh();
			Bounds bounds = new Bounds(boxCollider.center, boxCollider.size);
			Matrix4x4 textToWorld = m_spriteText.transform.localToWorldMatrix;
			Matrix4x4 worldtoLocal = transform.worldToLocalMatrix;
			
			Vector3 topLeft = worldtoLocal.MultiplyPoint3x4(textToWorld.MultiplyPoint3x4(m_spriteText.TopLeft)) * 2.0f;
			Vector3 bottomRight = worldtoLocal.MultiplyPoint3x4(textToWorld.MultiplyPoint3x4(m_spriteText.BottomRight)) * 2.0f;
			
			bounds.Encapsulate(topLeft);
			bounds.Encapsulate(bottomRight);
			boxCollider.size = bounds.extents;
			boxCollider.center = bounds.center * 0.5f;
		}
		else if(m_boxMesh != null)
		{
			boxCollider.size = m_boxMesh.bounds.extents * 2.0f;
			boxCollider.center = m_boxMesh.bounds.center * 0.5f;
		}
		// As a trigger the collider still registers hits but does not block other bodies.
		boxCollider.isTrigger = true;
	}
	
	public void BeginTouch()
	{
		m_touchActive = true;
		
		if(m_animation && m_holdClip)
		{
			m_animation.Stop();
			m_animation.Play(m_holdClip.name);
		}
	}
	
	public void EndTouch()
	{
		// A release with no matching BeginTouch sends nothing.
		if(m_touchActive)
		{
			// DontRequireReceiver lets a parent with no OnButtonPressed handler ignore the message
			// without an error.
			transform.parent.gameObject.SendMessage("OnButtonPressed", name, SendMessageOptions.DontRequireReceiver);
		}
		
		ForceEndTouch();
	}
	
	public void ForceEndTouch()
	{
		if(m_touchActive)
		{
			if(m_animation && m_idleClip)
			{
				m_animation.Stop();
				m_animation.Play(m_idleClip.name);
			}
			m_touchActive = false;
		}
	}
	
	public void SetIdleClip(AnimationClip clip)
	{
		m_idleClip = clip;
		
		// The new clip is only registered once the Animation has been found, which happens in
		// OnEnable.
		if(m_idleClip && m_animation && m_animation.GetClip(m_idleClip.name) == null)
		{
			m_animation.AddClip(m_idleClip, m_idleClip.name);
		}
		
		if(m_animation && m_idleClip)
		{
			m_animation.Stop();
			m_animation.Play(m_idleClip.name);
		}		
	}
}
