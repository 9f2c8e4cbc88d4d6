/*
 * Scrolls a SpriteText to the right across a strip 2 × m_size wide centred on its starting x. Each
 * time the text fully leaves the right side, it restarts off the left side with a randomly chosen
 * message. The same message never repeats twice in a row when there are several.
 */
using UnityEngine;

public class FrontEndTickerTape : MonoBehaviour
{
	public string[] 	m_messages;
	
	MeshRenderer		m_mesh;
	SpriteText			m_text;
	float				m_origin;
	
	public float		m_size = 2.0f;
	public float		m_speed = 1.0f;
	
	int					m_lastMessage = -1;
	Vector3 			m_position = Vector3.zero;
	
	public void Awake()
    {
		m_mesh = GetComponent<MeshRenderer>();
		m_text = GetComponent<SpriteText>();
		m_position = transform.position;
		m_origin = m_position.x;
		PickNewMessage();
    }
	
	void PickNewMessage()
	{
		if(m_messages.Length == 0)
		{
			return;
		}
		int newMessage = m_lastMessage;
		do
		{
			newMessage = Random.Range(0, m_messages.Length);
		}
		while(newMessage == m_lastMessage && m_messages.Length > 1);

		m_lastMessage = newMessage; 
		m_text.Text = m_messages[newMessage];
		m_text.UpdateMesh();
		
		// Starts just past the left edge. For example, origin 0, size 2 and text width 3 give
		// -3.5, and the text wraps past 3.5, which takes 7 seconds at speed 1.
		m_position.x = m_origin - m_size - (m_mesh.renderer.bounds.size.x * 0.5f);
		transform.position = m_position;
	}
	
	void Update()
	{		
		m_position.x += Time.deltaTime * m_speed;
		transform.position = m_position;
		
		if(m_position.x > (m_origin + m_size + (m_mesh.renderer.bounds.size.x * 0.5f)))
		{
			PickNewMessage();
		}
	}
}
