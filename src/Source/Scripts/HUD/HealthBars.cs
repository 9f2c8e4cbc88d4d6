/*
 * Draws immediate-mode health bars in screen space for objects that carry a Health component. Each
 * DrawHealthBar registers itself with the HealthBars instance once that instance exists, and
 * deregisters when disabled. HealthBars in turn registers RenderBars as a GUIManager render
 * callback. That callback sets up a pixel matrix and viewport, then asks every registered bar to
 * draw using the shared offset and size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrawHealthBar : MonoBehaviour
{
    private Health m_health;

    void Awake()
    {
        m_health = this.gameObject.GetComponent<Health>();
    }

    void OnEnable()
    {
        StartCoroutine(AddToController());
    }

    /// <summary>
    /// Polls once per frame until the HealthBars singleton exists, since its Awake may run after
    /// this component is enabled.
    /// </summary>
    private IEnumerator AddToController()
    {
        while (HealthBars.Instance() == null)
        {
            yield return 0;
        }

        HealthBars.Instance().AddHealthBar(this);
    }

    void OnDisable()
    {
        if (HealthBars.Instance() != null)
        {
            HealthBars.Instance().RemoveHealthBar(this);
        }
    }

    public void Render(Vector2 offset, Vector2 size)
    {
        // A bar stays hidden once health has not changed for more than 5 seconds.
        if (m_health.GetTimeSinceLastChange() > 5.0f)
        {
            return;
        }

        float hp = m_health.GetHealth();

        Vector3 centerScreenPos = Camera.mainCamera.WorldToScreenPoint(transform.position);
        // The offset is added in pixels, while size is a fraction of the screen: size.x 0.1 on a
        // 1920-wide screen gives a 192-pixel bar centred on the object.
        centerScreenPos.x += offset.x;
        centerScreenPos.y += offset.y;

        float width = size.x * Screen.width;
        float height = size.y * Screen.height;

        float x0 = centerScreenPos.x - width / 2;
        float y0 = centerScreenPos.y - height / 2;

        // hp is used as a 0-1 fraction: at 0.25 the fill covers a quarter of the width and is
        // coloured (0.75, 0.25, 0), shifting from green toward red as health falls.
        Color col = new Color(1.0f - hp, hp, 0.0f, 1.0f);
        GL.Color(col);
        GL.Begin(GL.QUADS);
        GL.Vertex3(x0, y0, 0);
        GL.Vertex3(x0 + width * hp, y0, 0);
        GL.Vertex3(x0 + width * hp, y0 + height, 0);
        GL.Vertex3(x0, y0 + height, 0);
        GL.End();

        GL.Color(Color.white);
        // Draws a white outline of the full width as four separate line segments.
        GL.Begin(GL.LINES);
        GL.Vertex3(x0, y0, 0);
        GL.Vertex3(x0 + width, y0, 0);

        GL.Vertex3(x0 + width, y0, 0);
        GL.Vertex3(x0 + width, y0 + height, 0);

        GL.Vertex3(x0 + width, y0 + height, 0);
        GL.Vertex3(x0, y0 + height, 0);

        GL.Vertex3(x0, y0 + height, 0);
        GL.Vertex3(x0, y0, 0);
        GL.End();
    }
}

public class HealthBars : MonoBehaviour
{
    public Material m_lineMaterial;
    public Vector2 m_offset = Vector2.zero;
    public Vector2 m_size = Vector2.one;

    private List<DrawHealthBar> m_healthList = new List<DrawHealthBar>(128);
    private static HealthBars g_instance = null;

    private static Rect g_screenRect = new Rect(0, 0, 1, 1);

    public static HealthBars Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void AddHealthBar(DrawHealthBar healthBar)
    {
        m_healthList.Add(healthBar);
    }

    public void RemoveHealthBar(DrawHealthBar healthBar)
    {
        m_healthList.Remove(healthBar);
    }

    void OnEnable()
    {
        StartCoroutine(AddToGUIManager());
    }

    private IEnumerator AddToGUIManager()
    {
        while (GUIManager.Instance() == null)
        {
            yield return 0;
        }

        GUIManager.Instance().RegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
    }

    void OnDisable()
    {
        GUIManager.Instance().UnRegisterGUIRenderer(new OnGUIRenderCallback(RenderBars));
    }

    private void RenderBars()
    {
        // The material pass must be set before the GL calls so that the quads and lines use it.
        m_lineMaterial.SetPass(0);

        // Converts the current camera's normalized rect to pixels so that GL draws within that
        // camera's viewport.
        g_screenRect = Camera.current.rect;
        g_screenRect.width *= Screen.width;
        g_screenRect.x *= Screen.width;
        g_screenRect.height *= Screen.height;
        g_screenRect.y *= Screen.height;

        GL.PushMatrix();
        GL.LoadPixelMatrix();
        GL.Viewport(g_screenRect);

        foreach (DrawHealthBar hb in m_healthList)
        {
            hb.Render(m_offset, m_size);
        }

        GL.PopMatrix();
    }
}
