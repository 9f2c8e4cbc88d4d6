/*
 * Fades every SpriteText and MeshRenderer under this object in and out with the game. Start hides
 * them and waits for a GameState to appear and start. It then raises the target alpha to 1, and
 * when the game finishes it lowers the target to 0. Update eases the current alpha toward the
 * target, and SetFade writes it into the text colours and each material's _Color.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

class HudFade : MonoBehaviour
{
	private SpriteText[] m_textLabels;
	private MeshRenderer[] m_meshes;
	private LevelSpec m_levelSpec;

	private float m_targetAlpha;
	private float m_currentAlpha;
	private bool m_ignoreMessages = false;

	IEnumerator Start()
	{
		m_textLabels = GetComponentsInChildren<SpriteText>(true);
		m_meshes = GetComponentsInChildren<MeshRenderer>(true);
		m_levelSpec = FindObjectOfType( typeof( LevelSpec ) ) as LevelSpec;

		SetFade(0.0f);

		GameState gameState = FindObjectOfType( typeof( GameState ) ) as GameState;
		while ( gameState == null )
		{
            yield return 0;
			gameState = FindObjectOfType( typeof( GameState ) ) as GameState;
		}
		
		while ( !gameState.HasStarted() )		
		{
            yield return 0;
		}
		
		m_targetAlpha = 1.0f;
		
		while ( !gameState.HasFinished() )				
		{
            yield return 0;
		}
		
		// In boss mode, later SetFade calls skip the two message objects, so they keep their alpha
		// while the rest fades out.
		if ( m_levelSpec.m_ModeType == eMode.BOSS )
		{
			m_ignoreMessages = true;
		}

		
		m_targetAlpha = 0.0f;
	}

	void Update()
	{
		// Alpha moves one unit per second, so a fade from 0 to 1 takes one second. The clamp stops
		// it from passing the target.
		if (m_currentAlpha > m_targetAlpha)
		{
			m_currentAlpha -= Time.deltaTime;
			if (m_currentAlpha < m_targetAlpha)
			{
				m_currentAlpha = m_targetAlpha;
			}
			SetFade(m_currentAlpha);
		}
		else if (m_currentAlpha < m_targetAlpha)
		{
			m_currentAlpha += Time.deltaTime;
			if (m_currentAlpha > m_targetAlpha)
			{
				m_currentAlpha = m_targetAlpha;
			}
			SetFade(m_currentAlpha);
		}
	}

	private void SetFade(float alpha)
	{
		// Keeping m_currentAlpha in step makes Start's SetFade(0) the point that Update fades
		// from.
		m_currentAlpha = alpha;

		foreach (var label in m_textLabels)
		{
			if (!m_ignoreMessages || (label.name != "PrimaryMessage" && label.name != "SecondaryMessage" ))
			{
				label.color.a = alpha;
				label.SetColor(label.color);
			}
		}

		foreach (var mesh in m_meshes)
		{
			if (!m_ignoreMessages || (mesh.name != "PrimaryMessage" && mesh.name != "SecondaryMessage" ))
			{
				if (mesh.material.HasProperty("_Color"))
				{
					Color col = mesh.material.GetColor("_Color");
					col.a = alpha;
					mesh.material.SetColor("_Color", col);
				}
			}
		}
	}
}
