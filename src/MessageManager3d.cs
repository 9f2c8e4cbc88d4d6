/*
 * Shows short-lived floating text in the 3D scene from a fixed pool of text objects. Start loads
 * the font, waits for the in-game camera, then builds the pool; the AddMessage variants claim the
 * first free slot, and Update turns each active slot to face the camera, moves it and fades it
 * until the slot is freed again. AddMessage and Clear expect the pool to exist, which is only true
 * once Start has finished waiting for the camera.
 */
using UnityEngine;
using System.Collections;

public class MessageManager3d : MonoBehaviour
{
	
	
	/// <summary>
	/// One pool slot; active marks it as in use, and the alpha of color doubles as its remaining
	/// lifetime.
	/// </summary>
	private struct Text3d
	{
		public bool active;
		public GameObject textGO;
		public Vector3 velocity;
		public Color color;
		public Material material;
		public SpriteText textComp;
		public float fadeSpeed;
		public Transform follow;
		public Vector3 followOffset;
	}
	
	Text3d[]			m_textPool;
	
	/// <summary>
	/// Every loop uses this value as the array bound, so it must not change after Start has built
	/// the pool.
	/// </summary>
	public int m_maxTextStrings = 16;						//max text strings
		
	public float m_fontSize = 1.0f;
	TextAsset m_font;
	Material m_fontMaterial;
	
	static MessageManager3d g_instance = null;
	
	public static MessageManager3d Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	IEnumerator Start()
	{
	    // load fonts
		string language = "English";
		if( BuildSettings.UseLocalisedStrings() )
			language = Localization.instance.currentLanguage;

		m_font = Resources.Load("Fonts/"+language+"/HUDMessage_Font", typeof(TextAsset)) as TextAsset;
		Material fontMat = Resources.Load("Fonts/"+language+"/HUDMessage_Font", typeof(Material)) as Material;
		// This single copy is given to every slot as its sharedMaterial, so per-message colours go
		// through SpriteText.SetColor, not through the material.
		m_fontMaterial = new Material(fontMat); // create a new one for every text
		
		// SetCamera below needs the camera, so the pool is not built until the in-game camera
		// exists, checking once per frame.
		while(InGameCamera.Instance() == null)
		{
			yield return 0;
		}
		
		// populate text pool
		m_textPool = new Text3d[m_maxTextStrings];

		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			m_textPool[i].textGO = new GameObject("Text3dPoolItem"+i); 
			m_textPool[i].textGO.transform.parent = this.transform;
			m_textPool[i].textGO.AddComponent<MeshFilter>();
			m_textPool[i].textGO.AddComponent<MeshRenderer>();
			m_textPool[i].textGO.renderer.sharedMaterial = m_fontMaterial;
			m_textPool[i].material = m_textPool[i].textGO.renderer.sharedMaterial;
			m_textPool[i].material.SetColor("_Color", Color.white);
			m_textPool[i].color = Color.white;
			
			m_textPool[i].textComp = m_textPool[i].textGO.AddComponent<SpriteText>();
			m_textPool[i].textComp.SetCamera(InGameCamera.Instance().camera);
			m_textPool[i].textComp.SetFont(m_font, m_fontMaterial);
			m_textPool[i].textComp.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
			m_textPool[i].textComp.SetAlignment(SpriteText.Alignment_Type.Center);
			m_textPool[i].textComp.SetCharacterSize(m_fontSize);
			m_textPool[i].textGO.renderer.enabled = false;
			m_textPool[i].active = false;
		}
	}

	void Update()
	{
		// Nothing to update until Start has built the pool.
		if (m_textPool == null)
			return;

		// update existing text in pool
		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			if(m_textPool[i].active == true)
			{
				// face camera
				m_textPool[i].textGO.transform.rotation = InGameCamera.Instance().transform.rotation;

				// update color
				m_textPool[i].color.a -= Time.deltaTime*m_textPool[i].fadeSpeed;
				// Alpha drops by fadeSpeed per second, and fadeSpeed is 1/time. For example, a
				// start alpha of 1 and a time of 2 fade at 0.5 per second and reach 0.15 after 1.7
				// s. The slot is then hidden and freed before it is fully transparent.
				if(m_textPool[i].color.a <= 0.15f)
				{
					m_textPool[i].follow = null;
					m_textPool[i].textGO.renderer.enabled = false;
					m_textPool[i].active = false;
				}
				else	 // have to do all this for moving text, otherwise it will glitch clip
				{
					// update position
					if(m_textPool[i].follow != null)
						m_textPool[i].textGO.transform.position = m_textPool[i].follow.TransformPoint(m_textPool[i].followOffset);
					// When following, the position is reset from the target each frame, so
					// velocity only adds a single-frame offset rather than building up a drift.
					m_textPool[i].textGO.transform.position += m_textPool[i].velocity*Time.deltaTime;
					
					// update text color
					m_textPool[i].textComp.SetColor(m_textPool[i].color);
					m_textPool[i].textComp.UpdateMesh();
				}
			}
		}
	}
	
	/// <summary>
	/// Frees every slot at once; the colour and text left in a slot are replaced by the next
	/// AddMessage.
	/// </summary>
	public void Clear()
	{
		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			m_textPool[i].follow = null;
			m_textPool[i].textGO.renderer.enabled = false;
			m_textPool[i].active = false;
		}		
	}
	
	/// <summary>
	/// Takes the lowest-index free slot; if all slots are active, the message is dropped without
	/// any signal to the caller.
	/// </summary>
	public void AddMessage(string message, Vector3 pos, float time, Color color, int fontId)
	{
		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			if(m_textPool[i].active == false)
			{
				// update text position
				m_textPool[i].active = true;
				m_textPool[i].textGO.renderer.enabled = true;
				m_textPool[i].textGO.transform.position = pos;
				// face camera
				m_textPool[i].textGO.transform.rotation = InGameCamera.Instance().transform.rotation;

				// update fade time
				m_textPool[i].fadeSpeed = (1.0f/time);

				// update text message
				m_textPool[i].textComp.Text = message;
				m_textPool[i].textComp.UpdateMesh();
					
				// update text color
				m_textPool[i].color = color;

				// initially static
				m_textPool[i].velocity = Vector3.zero;
				
				return;
			}
		}		
	}
	
	/// <summary>
	/// The offset is in the parent's local space and is reapplied through TransformPoint on every
	/// Update, so the text tracks the parent's movement and rotation.
	/// </summary>
	public void AddMessage(string message, Transform parent, Vector3 positionOffset, float time, Color color)
	{
		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			if(m_textPool[i].active == false)
			{
				// update text position
				m_textPool[i].active = true;
				m_textPool[i].textGO.renderer.enabled = true;
				m_textPool[i].follow = parent;
				m_textPool[i].followOffset = positionOffset;
				m_textPool[i].textGO.transform.position = parent.TransformPoint(positionOffset);
				// face camera
				m_textPool[i].textGO.transform.rotation = InGameCamera.Instance().transform.rotation;

				// update fade time
				m_textPool[i].fadeSpeed = (1.0f/time);

				// update text message
				m_textPool[i].textComp.Text = message;
				m_textPool[i].textComp.UpdateMesh();
					
				// update text color
				m_textPool[i].color = color;

				// initially static
				m_textPool[i].velocity = Vector3.zero;
				return;
			}
		}		
	}
	
	/// <summary>
	/// Velocity is in world units per second and is added each frame on top of pos until the text
	/// fades out.
	/// </summary>
	public void AddMessageWithVelocity(string message, Vector3 pos, Vector3 velocity, float time, Color color, int fontId)
	{
		for(int i = 0; i != m_maxTextStrings; ++i)
		{
			if(m_textPool[i].active == false)
			{
				// update text position
				m_textPool[i].active = true;
				m_textPool[i].textGO.renderer.enabled = true;
				m_textPool[i].textGO.transform.position = pos;
				// face camera
				m_textPool[i].textGO.transform.rotation = InGameCamera.Instance().transform.rotation;

				// update fade time
				m_textPool[i].fadeSpeed = (1.0f/time);

				// update text message
				m_textPool[i].textComp.Text = message;
				m_textPool[i].textComp.UpdateMesh();
					
				// update text color
				m_textPool[i].color = color;

				// initially static
				m_textPool[i].velocity = velocity;
				
				return;
			}
		}		
	}
}
