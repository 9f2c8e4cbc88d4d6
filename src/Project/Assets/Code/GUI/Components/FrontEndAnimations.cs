/*
 * Drives the front-end case scene: the main lid, the sliding lid, and a camera that moves between
 * fixed viewpoints. Awake cuts the camera node's single clip into five named sub-clips using
 * inspector frame ranges, then reparents the camera under a child chosen by device type. Each
 * public method sets a clip's speed sign and start time, then plays it, so one clip serves both
 * directions. Callers can poll IsCaseLidAnimating and IsCameraMoving to wait for a move to end,
 * and reach the component through the static Instance.
 */
using UnityEngine;

public class FrontEndAnimations : MonoBehaviour
{
	public Transform m_cameraNode = null;
	public Animation m_caseOpenAnim = null;
	public Animation m_sliderOpenAnim = null;
	
	private Animation m_cameraAnim = null;
	
	/// <summary>
	/// Each array is read as [first frame, last frame] of the camera clip in Awake, so it needs at
	/// least two entries.
	/// </summary>
	public int[] m_frontToSliderFrames = new int[2];
	public int[] m_sliderToLidFrames = new int[2];
	public int[] m_lidToCentreScreenFrames = new int[2];
	public int[] m_centreToLeftScreenFrames = new int[2];
	public int[] m_centreToRightScreenFrames = new int[2];
	
	/// <summary>
	/// Methods negate these speeds to play a clip backwards; m_caseAnimSpeed is shared by both
	/// lids.
	/// </summary>
	public float m_caseAnimSpeed = 1.0f;
	public float m_frontToSliderSpeed = 1.0f;
	public float m_sliderToLidSpeed = 2.0f;
	public float m_lidToCentreScreenSpeed = 2.0f;
	public float m_centreToLeftScreenSpeed = 2.0f;
	public float m_centreToRightScreenSpeed = 2.0f;
	
	
	private static FrontEndAnimations g_instance = null;
	void Awake()
	{
		// A later instance overwrites this, so Instance returns the most recently awakened one.
		g_instance = this;
		
		// The node's Animation needs a default clip holding the whole camera path; AddClip
		// registers frame ranges of it under the names the move methods play.
		m_cameraAnim = m_cameraNode.GetComponent<Animation>();
		m_cameraAnim.AddClip(m_cameraAnim.clip, "FrontToSlider", m_frontToSliderFrames[0], m_frontToSliderFrames[1]);
		m_cameraAnim.AddClip(m_cameraAnim.clip, "SliderToLid", m_sliderToLidFrames[0], m_sliderToLidFrames[1]);
		m_cameraAnim.AddClip(m_cameraAnim.clip, "LidToCentreScreen", m_lidToCentreScreenFrames[0], m_lidToCentreScreenFrames[1]);
		m_cameraAnim.AddClip(m_cameraAnim.clip, "CentreToLeftScreen", m_centreToLeftScreenFrames[0], m_centreToLeftScreenFrames[1]);
		m_cameraAnim.AddClip(m_cameraAnim.clip, "CentreToRightScreen", m_centreToRightScreenFrames[0], m_centreToRightScreenFrames[1]);
		
		// Position the camera next to the case depending on the host device:
		Camera cam = m_cameraNode.GetComponentInChildren<Camera>();
		// If several children match, the camera ends under the last one; if none match, its parent
		// is unchanged.
		for(int i = 0; i < m_cameraNode.GetChildCount(); i++)
		{
			// This stuff is platform specific, but it won't hurt Android:
			if(Device.IsPad() && m_cameraNode.GetChild(i).name.Contains("Ipad"))
			{
				cam.transform.parent = m_cameraNode.GetChild(i);
			}
			else if(Device.IsPhone() && m_cameraNode.GetChild(i).name.Contains("Iphone"))
			{
				cam.transform.parent = m_cameraNode.GetChild(i);
			}
		}
	}
	
	public void OpenCase(bool open, bool immediately)
	{
		m_caseOpenAnim.animation["FECase_MainLid"].speed = open ? m_caseAnimSpeed : -m_caseAnimSpeed;
		if(immediately)
		{
			// Opening starts at the end with positive speed and closing starts at 0 with negative
			// speed, so the clip is already at its final pose and snaps there.
			m_caseOpenAnim.animation["FECase_MainLid"].time = open ? m_caseOpenAnim.animation["FECase_MainLid"].length : 0.0f;
		}
		else	// yes, this is a bit silly :)
		{
			// Starting from the opposite end plays the whole motion.
			m_caseOpenAnim.animation["FECase_MainLid"].time = open ? 0.0f : m_caseOpenAnim.animation["FECase_MainLid"].length;
		}
		m_caseOpenAnim.Play("FECase_MainLid");
		
		// The sound is triggered on every call, including closing and immediate ones.
		FrontEndAudioManager.Instance().OnCaseOpen();
	}
	
	public void OpenSlider(bool open)
	{
		// An open request is dropped while the clip's time is above zero, but a close always
		// restarts from the end.
		if(m_sliderOpenAnim.animation["FECase_SlidingLid"].time > 0.0f && open)
		{
			return;
		}
		
		m_sliderOpenAnim.animation["FECase_SlidingLid"].speed = open ? m_caseAnimSpeed : -m_caseAnimSpeed;
		m_sliderOpenAnim.animation["FECase_SlidingLid"].time = open ? 0.0f : m_sliderOpenAnim.animation["FECase_SlidingLid"].length;
		m_sliderOpenAnim.Play("FECase_SlidingLid");
	}
	
	public void MoveCameraFromFrontToSlider(bool forwards)
	{
		m_cameraAnim.animation["FrontToSlider"].speed = forwards ? m_frontToSliderSpeed : -m_frontToSliderSpeed;
		// Backwards starts at the clip's end with negative speed, retracing the forward path.
		m_cameraAnim.animation["FrontToSlider"].time = forwards ? 0.0f : m_cameraAnim.animation["FrontToSlider"].length;
		m_cameraAnim.Play("FrontToSlider");
	}
	
	public void MoveCameraFromSliderToLid(bool forwards)
	{
		m_cameraAnim.animation["SliderToLid"].speed = forwards ? m_sliderToLidSpeed : -m_sliderToLidSpeed;
		m_cameraAnim.animation["SliderToLid"].time = forwards ? 0.0f : m_cameraAnim.animation["SliderToLid"].length;
		m_cameraAnim.Play("SliderToLid");
	}
	
	public void MoveCameraFromLidToCentreScreen(bool forwards, bool immediately)
	{
		m_cameraAnim.animation["LidToCentreScreen"].speed = forwards ? m_lidToCentreScreenSpeed : -m_lidToCentreScreenSpeed;
		if(immediately)
		{
			m_cameraAnim.animation["LidToCentreScreen"].time = forwards ?  m_cameraAnim.animation["LidToCentreScreen"].length : 0.0f;
		}
		else	// yes, this is a bit silly :)
		{
			m_cameraAnim.animation["LidToCentreScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["LidToCentreScreen"].length;
		}
		m_cameraAnim.Play("LidToCentreScreen");
	}
	
	public void MoveCameraFromCentreToLeftScreen(bool forwards)
	{
		m_cameraAnim.animation["CentreToLeftScreen"].speed = forwards ? m_centreToLeftScreenSpeed : -m_centreToLeftScreenSpeed;
		m_cameraAnim.animation["CentreToLeftScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["CentreToLeftScreen"].length;
		m_cameraAnim.Play("CentreToLeftScreen");
	}
	
	public void MoveCameraFromCentreToRightScreen(bool forwards)
	{
		m_cameraAnim.animation["CentreToRightScreen"].speed = forwards ? m_centreToRightScreenSpeed : -m_centreToRightScreenSpeed;
		m_cameraAnim.animation["CentreToRightScreen"].time = forwards ? 0.0f : m_cameraAnim.animation["CentreToRightScreen"].length;
		m_cameraAnim.Play("CentreToRightScreen");
	}
	
	public bool IsCaseLidAnimating()
	{
		// Reports only the main lid, not the sliding lid.
		return m_caseOpenAnim.animation.isPlaying;
	}
	
	public bool IsCameraMoving()
	{
		// True while any of the five camera sub-clips is playing.
		return m_cameraAnim.animation.isPlaying;
	}
	
	public static FrontEndAnimations Instance()
	{
		return g_instance;
	}
}
