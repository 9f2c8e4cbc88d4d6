/*
 * Collects a line of text and passes it to a callback. On device, Enter opens an iPhoneKeyboard
 * that Update polls. Done keeps the text. Hiding the keyboard after it has been seen gives an
 * empty result. Otherwise the text is mirrored. In the editor, typed characters are read from
 * Input.inputString into a StringBuilder and shown by OnGUI. Exit closes the keyboard, hides the
 * object and gives the callback the text with newlines trimmed from both ends. Start calls Exit
 * before any callback exists, so the popup starts hidden without invoking anything.
 */
using System;
using UnityEngine;
using System.Text;

public class FrontEndTextEntryPopup : MonoBehaviour
{
	public iPhoneKeyboardType 				m_type;
	public bool 							m_autoCorrect;
	public bool 							m_multiline;
	public bool 							m_secure;
	public bool 							m_alert;
	
	string 									m_text;
	int 									m_insertionPoint;
	OnTextEnteredCallback 					m_textEntryCallback;
	
	bool 									m_keyboardVisible = false;
	iPhoneKeyboard 							m_iKeyboard = null;
	StringBuilder							m_stringBuilder = new StringBuilder();
	
	void Start()
	{
		Exit();
	}
	
	void Update()
	{
		if(!Application.isEditor)
		{
			if(m_iKeyboard == null)
			{
				return;
			}
			// Latches once the keyboard has been seen, so the hidden check cannot fire in the
			// frames before the keyboard appears.
			if(!m_keyboardVisible)
			{
				m_keyboardVisible = iPhoneKeyboard.visible;
			}
			if(m_iKeyboard.done)
			{
				m_text = m_iKeyboard.text;
				Exit();
				return;
			}
			// if keyboard has been hidden by the user, just clear it
			if(m_keyboardVisible && !iPhoneKeyboard.visible)
			{
				m_text = string.Empty;
				Exit();
				return;
			}
			if(m_text == m_iKeyboard.text)
			{
				return;
			}
			m_text = m_iKeyboard.text;
		}
		else
		{
			// manual keyboard support for editor
			ProcessKeyboard();
		}
	}
	
	public void Enter(OnTextEnteredCallback callback)
	{
		gameObject.active = true;
		enabled = true;
		
		m_keyboardVisible = false;
		
		m_textEntryCallback = callback;
		m_text = string.Empty;
		
		if(!Application.isEditor)
		{
			m_iKeyboard = iPhoneKeyboard.Open(m_text, m_type, m_autoCorrect, m_multiline, m_secure, m_alert, m_text);
			m_iKeyboard.text = m_text;
		}
		
		// these two lines required because iPhoneKeyboard sucks
		m_insertionPoint = 0;
		// Replacing the whole contents resets the builder to the empty m_text.
		if(m_stringBuilder.Length > 0)
		{
			m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
		}
		else
		{
			m_stringBuilder.Append(m_text);
		}
	}
	
	public void Exit()
	{
		if(m_iKeyboard != null)
		{
			m_iKeyboard.active = false;
			m_iKeyboard = null;
		}
		
		gameObject.active = false;
		enabled = false;
		
		if(m_textEntryCallback != null)
		{
			m_text = m_text.Trim(new char[] { '\n' });
			m_textEntryCallback(m_text);
		}
	}
	
	public string GetText()
	{
		return m_text;
	}
	
	void ProcessKeyboard()
	{
		if(Input.inputString.Length == 0)
		{
			return;
		}
		// Keeps the insertion point within the current text.
		m_insertionPoint = Mathf.Clamp(m_insertionPoint, 0, m_text.Length);
		if(m_stringBuilder.Length > 0)
		{
			m_stringBuilder.Replace(m_stringBuilder.ToString(), m_text);
		}
		else
		{
			m_stringBuilder.Append(m_text);
		}
		foreach(char c in Input.inputString)
		{
			// Character 8 is backspace: step back one place and remove the character found there.
			if(c == 8)
			{
				m_insertionPoint = Mathf.Max(0, m_insertionPoint-1);
				if(m_insertionPoint < m_stringBuilder.Length)
					m_stringBuilder.Remove(m_insertionPoint, 1);
			}
			else
			{
				// Other characters are inserted at the point. For example, "ab" with point 2 and
				// typing 'c' gives "abc" with point 3.
				m_stringBuilder.Insert(m_insertionPoint, new char[] { c });
				m_insertionPoint++;
			}
		}
		m_text = m_stringBuilder.ToString();

		// Checked after this frame's characters are applied, so they are kept.
		if(Input.GetKey(KeyCode.Return))
			Exit();
	}
	
	// in the editor provide a super simple stand-in
	void OnGUI()
	{
		if(!Application.isEditor)
		{
			return;
		}
        // Sizes are fractions of the screen. A 1000×800 screen gives a 300×160 box at (350,320).
        GUI.Box(new Rect(Screen.width * 0.35f, Screen.height * 0.4f, Screen.width * 0.3f, Screen.height * 0.2f), "Enter text");
		GUI.Label(new Rect(Screen.width * 0.38f, Screen.height * 0.45f, Screen.width * 0.24f, Screen.height * 0.15f), m_text);
	}
}
