// Draws the PickupIcons that are showing, in screen space after the scene is rendered: a line from the object up to its icon.
using UnityEngine;
using System.Collections.Generic;

public class PickupIconController : MonoBehaviour
{
	public Material m_material;
	public float	m_lineWidth = 2.0f;

	/// <summary>
	/// This list is static, so icons register and unregister without needing a controller instance.
	/// AddIcon skips an icon that is already listed, so each icon is drawn at most once per frame.
	/// </summary>
	private static List<PickupIcon> g_icons = new List<PickupIcon>(16);

	public static void AddIcon( PickupIcon icon )
	{
		if ( !g_icons.Contains( icon ) )
		{
			g_icons.Add( icon );
		}
	}

	public static void RemoveIcon( PickupIcon icon )
	{
		g_icons.Remove( icon );
	}

	void OnRenderObject()
	{
		Camera camera = Camera.main;
		if ( camera == null || m_material == null || g_icons.Count == 0 )
		{
			return;
		}

		GL.PushMatrix();
		// Vertex coordinates are now screen pixels from the bottom left, the same space as
		// WorldToScreenPoint's x and y.
		GL.LoadPixelMatrix();
		m_material.SetPass( 0 );
		GL.Begin( GL.QUADS );

		foreach ( PickupIcon icon in g_icons )
		{
			if ( icon == null || !icon.IsShowing() )
			{
				continue;
			}

			Vector3 point = camera.WorldToScreenPoint( icon.transform.position );
			// A z of zero or less puts the object at or behind the camera, where its projection
			// would be mirrored, so it is skipped.
			if ( point.z <= 0.0f )
			{
				continue;
			}

			float halfWidth = m_lineWidth * 0.5f;
			// The line runs from the object up to the offset and is widened by half m_lineWidth on
			// each side. For example, width 2 and offset (0, 40) give x from point minus 1 to
			// point plus 1, rising 40 pixels.
			DrawQuad( point.x - halfWidth, point.y, point.x + icon.m_lineTopOffset.x + halfWidth, point.y + icon.m_lineTopOffset.y,
					  icon.m_lineBottomLeftUV, icon.m_lineTopRightUV );

			// The icon's size is a fraction of the screen width, so m_size 0.05 on a 1920-pixel
			// screen gives a 96-pixel square.
			float size = icon.m_size * Screen.width;
			float x = point.x + icon.m_iconOffset.x;
			float y = point.y + icon.m_iconOffset.y;
			DrawQuad( x, y, x + size, y + size, icon.m_bottomLeftUV, icon.m_topRightUV );
		}

		GL.End();
		GL.PopMatrix();
	}

	private static void DrawQuad( float left, float bottom, float right, float top, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		// GL.QUADS takes four vertices per quad, given here in order round the rectangle, each
		// paired with the matching corner of the UV rectangle.
		GL.TexCoord2( bottomLeftUV.x, bottomLeftUV.y );
		GL.Vertex3( left, bottom, 0.0f );
		GL.TexCoord2( bottomLeftUV.x, topRightUV.y );
		GL.Vertex3( left, top, 0.0f );
		GL.TexCoord2( topRightUV.x, topRightUV.y );
		GL.Vertex3( right, top, 0.0f );
		GL.TexCoord2( topRightUV.x, bottomLeftUV.y );
		GL.Vertex3( right, bottom, 0.0f );
	}
}
