using UnityEngine;

// Adds screen-space sprite quads to a GL.QUADS batch the caller has begun (pixel matrix, material pass set).
public class SpriteUtils
{
	// position is the bottom-left corner in pixels; the UVs pick the sprite out of the material's texture
	public static void RenderBatchedSprite( Vector3 position, float width, float height, Vector2 bottomLeftUV, Vector2 topRightUV )
	{
		float x0 = position.x;
		float y0 = position.y;
		float x1 = position.x + width;
		float y1 = position.y + height;

		GL.TexCoord2( bottomLeftUV.x, bottomLeftUV.y );
		GL.Vertex3( x0, y0, 0.0f );

		GL.TexCoord2( bottomLeftUV.x, topRightUV.y );
		GL.Vertex3( x0, y1, 0.0f );

		GL.TexCoord2( topRightUV.x, topRightUV.y );
		GL.Vertex3( x1, y1, 0.0f );

		GL.TexCoord2( topRightUV.x, bottomLeftUV.y );
		GL.Vertex3( x1, y0, 0.0f );
	}
}
