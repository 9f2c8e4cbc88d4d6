using UnityEngine;
using System.Collections.Generic;

public class MessageManager2d : MonoBehaviour {
	// managed game object to which all messages are parented so that they can be enabled and disabled with ease
	// this parent should be a child of the camera itself
	private static MessageManager2d g_instance = null;
	
	// 3 separate systems:
	//  1- primary static message - for short and timed importanta text
	//  2- secondary static message - general static object messages
	//  3- tertiary static message - messages used for the tutorial
	
	SpriteText	m_primaryMessage;
	SpriteText	m_secondaryMessage;
	SpriteText	m_tertiaryMessage;
	
	private void Awake()
	{
		g_instance = this;
		
		Transform primaryNode = transform.FindChild("PrimaryMessage");
		if(primaryNode)
		{
			m_primaryMessage = primaryNode.GetComponent<SpriteText>();
		}
		SetupPrimaryMessage(false);

		Transform secondaryNode = transform.FindChild("SecondaryMessage");
		if(secondaryNode)
		{
			m_secondaryMessage = secondaryNode.GetComponent<SpriteText>();
		}
		SetupSecondaryMessage(false);
		
		
		Transform tertiaryNode = transform.FindChild("TertiaryMessage");
		if(tertiaryNode)
		{
			m_tertiaryMessage = tertiaryNode.GetComponent<SpriteText>();
		}
		SetupTertiaryMessage(false);
	}
	
	void Start()
	{
	    // load fonts
		string language = "English";
		if( BuildSettings.UseLocalisedStrings() )
			language = Localization.instance.currentLanguage;

		TextAsset fontAsset = Resources.Load("Fonts/"+language+"/HUDMessage_Font", typeof(TextAsset)) as TextAsset;
		Material fontMat = Resources.Load("Fonts/"+language+"/HUDMessage_Font_with_z", typeof(Material)) as Material;
		
		// have to create the material from the font every time a message is set
		// -> if don't, you modify the only material in the project which is a reference from the font import
		m_primaryMessage.SetFont(fontAsset, new Material(fontMat));
		m_secondaryMessage.SetFont(fontAsset, new Material(fontMat));
		m_tertiaryMessage.SetFont(fontAsset, new Material(fontMat));
	}
	
	void Update()
	{
		// Primary message

		//check for static message timer expiration
		if(m_primaryMessage != null && m_primaryQueue.Count > 0)
		{
			m_primaryTimer += Time.deltaTime;
			if(m_primaryTimer >= m_primaryQueue[0].time)
			{
				SetupPrimaryMessage(true);
			}
		}
		
		// Secondary message
		
		//check for static message timer expiration
		if(m_secondaryMessage != null && m_secondaryQueue.Count > 0)
		{
			m_secondaryTimer += Time.deltaTime;
			if(m_secondaryTimer >= m_secondaryQueue[0].time)
			{
				SetupSecondaryMessage(true);
			}
		}
		
		// Tertiary message
		
		//check for static message timer expiration
		if(m_tertiaryMessage != null && m_tertiaryQueue.Count > 0)
		{
			m_tertiaryTimer += Time.deltaTime;
			if(m_tertiaryTimer >= m_tertiaryQueue[0].time)
			{
				SetupTertiaryMessage(true);
			}
		}
	}
	
	public void AddPrimaryMessage(string message, float time)
	{
		if(m_primaryMessage != null && m_primaryQueue.Count < m_primaryQueue.Capacity)
		{
			foreach (StaticMessage existsAlready in m_primaryQueue)
			{
				if(existsAlready.text==message)
					return;
			}
			
			StaticMessage smsg;
			smsg.text = message;
			smsg.time = time;
			smsg.id = 0; 		// not used for primary messages
			
			// put the message into the queue
			m_primaryQueue.Add(smsg);
			
			if(m_primaryQueue.Count == 1)
				SetupPrimaryMessage(false);
		}
	}
	
	private int m_nextMessageID;
	/// <summary>
	/// Returns the id of the message added
	/// </summary>
	/// <returns>
	/// The message id.
	/// </returns>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='time'>
	/// Time.
	/// </param>
	/// 
	public int AddSecondaryMessage(string message, float time)
	{
		m_nextMessageID++; // id incases even if the message isn't added, to ensure unique ids
		
		if(m_secondaryMessage != null && m_secondaryQueue.Count < m_secondaryQueue.Capacity)
		{
			StaticMessage smsg;
			smsg.text = message;
			smsg.time = time;
			smsg.id = m_nextMessageID;

			// put the message into the queue
			m_secondaryQueue.Add(smsg);

			if(m_secondaryQueue.Count == 1)
				SetupSecondaryMessage(false);
			
			return m_nextMessageID;
		}
		
		return -1; // message not added, return an invalid id
	}

	/// <summary>
	/// Only update the message if that message is already in the queue (using the ID).
	/// If no message is found with that ID, no update is done.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='message'>
	/// Message.
	/// </param>
	public void UpdateSecondaryMessage(int id, string message)
	{
		for(int i=0; i<m_secondaryQueue.Count; ++i)
		{
			StaticMessage currMsg = m_secondaryQueue[i];
			if(currMsg.id == id)
			{
				currMsg.text = message;
				m_secondaryQueue[i] = currMsg;
				if(i==0)
					SetupSecondaryMessage(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the id of the message added
	/// </summary>
	/// <returns>
	/// The tertiary message.
	/// </returns>
	/// <param name='message'>
	/// Message.
	/// </param>
	/// <param name='time'>
	/// Time.
	/// </param>
	/// 
	public int AddTertiaryMessage(string message, float time)
	{
		m_nextMessageID++; // id incases even if the message isn't added, to ensure unique ids
		
		if(m_tertiaryMessage != null && m_tertiaryQueue.Count < m_tertiaryQueue.Capacity)
		{
			StaticMessage smsg;
			smsg.text = message;
			smsg.time = time;
			smsg.id = m_nextMessageID;

			// put the message into the queue
			m_tertiaryQueue.Add(smsg);

			if(m_tertiaryQueue.Count == 1)
				SetupTertiaryMessage(false);
			
			return m_nextMessageID;
		}
		
		return -1; // message not added, return an invalid id
	}
	
	/// <summary>
	/// Only update the message if that message is already in the queue (using the ID).
	/// If no message is found with that ID, no update is done.
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='message'>
	/// Message.
	/// </param>
	public void UpdateTertiaryMessage(int id, string message)
	{
		for(int i=0; i<m_tertiaryQueue.Count; ++i)
		{
			StaticMessage currMsg = m_tertiaryQueue[i];
			if(currMsg.id == id)
			{
				currMsg.text = message;
				m_tertiaryQueue[i] = currMsg;
				if(i==0)
					SetupTertiaryMessage(false);
			}
		}
	}

	private void SetupPrimaryMessage(bool next)
	{
		if(m_primaryMessage)
		{
			if(next && m_primaryQueue.Count > 0)
				m_primaryQueue.RemoveAt(0);

			if(m_primaryQueue.Count > 0)
			{
				m_primaryMessage.Text = m_primaryQueue[0].text;
				m_primaryMessage.UpdateMesh();
				m_primaryMessage.renderer.enabled = true;
				m_primaryTimer = 0.0f;
			}
			else
			{
				m_primaryMessage.renderer.enabled = false;
			}
		}
	}

	private void SetupSecondaryMessage(bool next)
	{
		if(m_secondaryMessage)
		{
			if(next && m_secondaryQueue.Count > 0)
				m_secondaryQueue.RemoveAt(0);

			if(m_secondaryQueue.Count > 0)
			{
				m_secondaryMessage.Text = m_secondaryQueue[0].text;
				m_secondaryMessage.UpdateMesh();
				m_secondaryMessage.renderer.enabled = true;
				m_secondaryTimer = 0.0f;
			}
			else
			{
				m_secondaryMessage.renderer.enabled = false;
			}
		}
	}

	private void SetupTertiaryMessage(bool next)
	{
		if(m_tertiaryMessage)
		{
			if(next && m_tertiaryQueue.Count > 0)
				m_tertiaryQueue.RemoveAt(0);

			if(m_tertiaryQueue.Count > 0)
			{
				m_tertiaryMessage.Text = m_tertiaryQueue[0].text;
				m_tertiaryMessage.UpdateMesh();
				m_tertiaryMessage.renderer.enabled = true;
				m_tertiaryTimer = 0.0f;
			}
			else
			{
				m_tertiaryMessage.renderer.enabled = false;
			}
		}
	}

	public Vector3 GetSecondaryMessagePosition()
	{
		return m_secondaryMessage.transform.position;
	}
	
	public Vector3 GetTertiaryMessagePosition()
	{
		return m_tertiaryMessage.transform.position;
	}
	
	public void Clear()
	{
		m_primaryMessage.renderer.enabled = false;
		m_secondaryMessage.renderer.enabled = false;
		m_tertiaryMessage.renderer.enabled = false;
		
		m_secondaryQueue.Clear();
		m_primaryQueue.Clear();
		m_tertiaryQueue.Clear();
	}
	
	public void ClearTertiaryMessages()
	{
		m_tertiaryMessage.renderer.enabled = false;
		m_tertiaryQueue.Clear();
	}
	
	public static MessageManager2d Instance()
	{
		return g_instance;
	}
	
	// static message list
	private List<StaticMessage> m_primaryQueue = new List<StaticMessage>(8); // for messages "you got shot etc"
	private List<StaticMessage> m_secondaryQueue = new List<StaticMessage>(8); // for messages such as "hostage has been rescued"
	private List<StaticMessage> m_tertiaryQueue = new List<StaticMessage>(8);  // tutorial messages
	
	// timers for each message queue
	private float m_primaryTimer;
	private float m_secondaryTimer;
	private float m_tertiaryTimer;
}
