/*
 * Keeps the player's inbox of messages, each with text, a type and a numeric ID, and stores it in
 * the profile. IDs come from a counter that only grows, so they stay unique after messages are
 * removed. The counter is saved too, so after a load new messages continue the sequence. Marking a
 * message read removes it from the list, and a profile reset empties the list and seeds two INFO
 * messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageData : MonoBehaviour
{
	public enum eMessageType
	{
		SOLDIER_HEALED = 0,
		SOLDIER_TRAINED,
		SOLDIER_KILLED,
		WEAPON_RESEARCHED,
		EQUIPMENT_ORDER,
		INFO,
		CLEANUP_TEAM_KILLED,
		INVALID,
	};

	public class Message
	{
		public string m_message;
		public eMessageType m_type = eMessageType.INVALID;
		/// <summary>
		/// Assigned from the owner's counter in AddMessage, starting at 1.
		/// </summary>
		public int m_messageID;

		public void SaveToProfile(SaveProfileUtil profile)
		{
			profile.SerialiseValue("m_message", ref m_message);
			profile.SerialiseValue("m_type", ref m_type);
			profile.SerialiseValue("m_messageID", ref m_messageID);
		}

		public void LoadFromProfile(LoadProfileUtil profile)
		{
			profile.SerialiseValue("m_message", ref m_message);
			profile.SerialiseValue("m_type", ref m_type);
			profile.SerialiseValue("m_messageID", ref m_messageID);
		}
	}

	private static MessageData g_instance = null;
	public static MessageData Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Number of messages ever added, which is also the ID of the newest one; removing messages
	/// does not lower it.
	/// </summary>
	private int m_numMessagesAdded;
	private List<Message> m_messages = new List<Message>(128);

	private void OnResetProfile()
	{
		m_messages.Clear();
		m_numMessagesAdded = 0;

		AddMessage("This is where messages are stored", eMessageType.INFO);
		AddMessage("Welcome to Extraction", eMessageType.INFO);
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_numMessagesAdded", ref m_numMessagesAdded);
		// The count is written first so that OnLoadProfile knows how many Message paths to read.
		profile.AddInt("m_messages.Count", m_messages.Count);
		for ( int i=0 ; i<m_messages.Count ; ++i )
		{
			profile.PushPath("Message"+i);
			// A null entry still gets its path pushed and popped, and loading still creates a
			// Message for that index.
			if ( m_messages[i] != null )
			{
				m_messages[i].SaveToProfile(profile);
			}
			profile.PopPath();
		}
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		m_messages.Clear();
		profile.SerialiseValue("m_numMessagesAdded", ref m_numMessagesAdded);
		int count = profile.GetInt("m_messages.Count");
		for ( int i=0 ; i<count ; ++i )
		{
			profile.PushPath("Message"+i);
			Message message = new Message();
			message.LoadFromProfile(profile);
			m_messages.Add(message);
			profile.PopPath();
		}
	}

	public void AddMessage( string message, eMessageType type )
	{
		// Incrementing before assigning makes the first ID 1, so after a profile reset the two
		// seeded messages hold IDs 1 and 2.
		m_numMessagesAdded++;
		Message msg = new Message();
		msg.m_message = message;
		msg.m_type = type;
		msg.m_messageID = m_numMessagesAdded;
		m_messages.Add(msg);
	}

	/// <summary>
	/// Removes the first message with this ID; an unknown ID does nothing.
	/// </summary>
	public void SetMessageRead( int messageID )
	{
		for ( int i=0 ; i<m_messages.Count ; ++i )
		{
			if ( m_messages[i].m_messageID == messageID )
			{
				m_messages.RemoveAt(i);
				break;
			}
		}
	}

	public Message FindMessage( int messageID )
	{
		for ( int i=0 ; i<m_messages.Count ; ++i )
		{
			if ( m_messages[i].m_messageID == messageID )
			{
				return m_messages[i];
			}
		}
		return null;
	}

	public int GetNumMessages()
	{
		return m_messages.Count;
	}

	public Message GetMessage( int i )
	{
		return m_messages[i];
	}

	/// <summary>
	/// Indexes the end of the list, so the list must not be empty.
	/// </summary>
	public Message GetLastAddedMessage()
	{
		return m_messages[m_messages.Count-1];
	}

	public void SetLastMessageRead()
	{
		m_messages.RemoveAt(m_messages.Count-1);
	}

	/// <summary>
	/// Returns the counter, so this ID may belong to a message that has already been removed.
	/// </summary>
	public int GetLastAddedMessageID()
	{
		return m_numMessagesAdded;
	}

}
