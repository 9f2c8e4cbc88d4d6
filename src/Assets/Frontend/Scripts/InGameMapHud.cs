/*
 * Full-screen map overlay. Awake registers the instance and calls Exit, so the overlay starts
 * hidden. Enter turns on the map, clears 2D messages, enables the overlay and switches the HUD
 * camera to the FrontEnd layer. Exit reverses this and restores the HUD layer. While the overlay
 * is shown, touches go to the continue button, whose release exits, and Update advances the
 * MapOverlayNoise animations from real time.
 */
using UnityEngine;

class InGameMapHud : MonoBehaviour
{
    private HudButton m_continueButton;
    private Animation[] m_animations;
    private float m_lastFrameTime;

    void Awake()
    {
        g_instance = this;
        m_animations = GetComponentsInChildren<Animation>();
        Exit();
    }

    private void Update()
    {
        const float kMaxFrameTimeDelay = 0.067f;
        // Real time keeps the noise moving whatever Time.timeScale is. The gap is capped at 0.067
        // s, so a 0.5 s stall advances the noise by only 0.067 s.
        float dt = Time.realtimeSinceStartup - m_lastFrameTime;
        if (dt > kMaxFrameTimeDelay)
        {
            // this is a spaz, cap it
            dt = kMaxFrameTimeDelay;
        }
        m_lastFrameTime = Time.realtimeSinceStartup;
        
        foreach (Animation animComponent in m_animations)
        {
            AnimationState state = animComponent.animation["MapOverlayNoise"];
            if (state)
            {
                state.time += dt;
            }
        }
    }
	
    public void Enter()
    {
        InGameMap.Instance().EnableMap();
        MessageManager2d.Instance().Clear();
		
        GameObjectUtils.EnableRecursive( transform, true );		
		
		MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();		
		foreach ( MeshRenderer mesh in meshes )
		{
			mesh.enabled = true;
		}
		
        Camera cam = Hud.Instance().GetHUDCamera();
        // 1 << layer makes the camera draw only that one layer.
        cam.cullingMask = 1 << LayerMask.NameToLayer("FrontEnd");

        m_continueButton = HudUtils.FindButton(transform, "ContinueButton");
        
        // Resetting the time here stops the first Update after Enter from counting the whole
        // hidden period.
        m_lastFrameTime = Time.realtimeSinceStartup;
    }

    public void Exit()
    {
        GameObjectUtils.EnableRecursive(transform, false);
        
        MeshRenderer[] meshes = gameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes)
        {
            mesh.enabled = true;
        }

        InGameMap.Instance().DisableMap();
        
        if (Hud.Instance())
        {
            Camera cam = Hud.Instance().GetComponentInChildren<Camera>();
            cam.cullingMask = 1 << LayerMask.NameToLayer("HUD");
        }
    }

    public bool IsShowing()
    {
        return gameObject.active;
    }

    public void BeginTouch(Vector2 screenPosition)
    {
        m_continueButton.BeginTouch(screenPosition);
    }
	
    public void UpdateTouch(Vector2 screenPosition)
    {
        m_continueButton.UpdateTouch(screenPosition);
    }
	
    public void EndTouch(Vector2 screenPosition)
    {
        if (m_continueButton.EndTouch(screenPosition))
        {
            AudioManager.Instance().OnConfirmButton();
            Exit();
        }
    }
	

    private static InGameMapHud g_instance = null;
    public static InGameMapHud Instance()
    {
        return g_instance;
    }
}
