using System.Collections;
using UnityEngine;

// Class holds all assets and logic for drawing the introductory
// reticules to our targets.
public class TargetAreaCursor : MonoBehaviour
{
    #region Member Variables

    public Material m_material;

    #region Cursor
    public Vector2 m_cursorTopLeftUV;
    public Vector2 m_cursorBottomRightUV;
    public float m_cursorSize = 0.1f;
    #endregion

    #region Target
    public Vector2 m_targetTopLeftUV;
    public Vector2 m_targetBottomRightUV;
    public float m_targetSize = 0.1f;
    #endregion

    // ------------------------------------------------------
    // Private
    private TargetArea m_target = null;
    #endregion

    #region Public Functions

    // -----------------------------------------------------
    void Awake()
    {
        m_target = gameObject.GetComponent<TargetArea>();
    }

    // -----------------------------------------------------
    void OnEnable()
    {
        StartCoroutine(AddToGUIManager());
    }

    // -----------------------------------------------------
    IEnumerator AddToGUIManager()
    {
        // Wait for a GUIManager instance to may exist.
        while (GUIManager.Instance() == null)
        {
            yield return 0;
        }

        // Register ourselves for rendering.
        GUIManager.Instance().RegisterGUIRenderer(RenderCursorAndTarget);
    }

    // -----------------------------------------------------
    void OnDisable()
    {
        // Unregister ourselves from the GUI manager:
        GUIManager.Instance().UnRegisterGUIRenderer(RenderCursorAndTarget);
    }


    #endregion

    #region Private Functions

    // -----------------------------------------------------
    // Render the target sprite to the screen at the target's position
    void RenderCursorAndTarget()
    {
        // if we are not shooting then return.
        if (!m_target.IsShooting())
            return;

        // Set the GUI material shader.
        m_material.SetPass(0);

        // Set colors
        GL.Color(Color.red);
        Vector3 screenPos = Camera.current.WorldToScreenPoint(m_target.GetPosition());

        // Render sprite at target location:
        RenderSprite(screenPos, m_targetSize, m_targetTopLeftUV, m_targetBottomRightUV);
    }

    // -----------------------------------------------------
    // Render our sprite at this specific point within the screen.
    void RenderSprite(Vector3 screenPosition, float size, Vector2 topLeftUV,
                      Vector2 bottomRightUV)
    {
        // scale to our type of scaling.
        float leftExtent = screenPosition.x - (size * Screen.width);
        float rightExtent = screenPosition.x + (size * Screen.width);
        float topExtent = screenPosition.y + (size * Screen.width);
        float bottomExtent = screenPosition.y - (size * Screen.width);

        // do the rendering:
        RenderSprite(leftExtent, rightExtent, topExtent, bottomExtent, topLeftUV, bottomRightUV);
    }

    // -----------------------------------------------------
    // Render a sprite to the screen
    void RenderSprite(float leftExtent, float rightExtent, float topExtent, float bottomExtent,
                      Vector2 topLeftUV, Vector2 bottomRightUV)
    {
        // do the rendering:
        GL.Begin(GL.QUADS);
        GL.TexCoord2(topLeftUV.x, bottomRightUV.y);
        GL.Vertex3(leftExtent, bottomExtent, 0);
        GL.TexCoord2(topLeftUV.x, topLeftUV.y);
        GL.Vertex3(leftExtent, topExtent, 0);
        GL.TexCoord2(bottomRightUV.x, topLeftUV.y);
        GL.Vertex3(rightExtent, topExtent, 0);
        GL.TexCoord2(bottomRightUV.x, bottomRightUV.y);
        GL.Vertex3(rightExtent, bottomExtent, 0);
        GL.End();
    }

    #endregion
}
