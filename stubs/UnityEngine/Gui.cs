// Stand-in for the Unity engine: immediate-mode drawing (GL, GUI, GUILayout, Gizmos) and render settings; nothing is drawn and no control is ever clicked or dragged.
namespace UnityEngine
{
	public static class GL
	{
		public const int LINES = 1;
		public const int QUADS = 7;

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void Color(Color c)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}

		public static void LoadPixelMatrix()
		{
		}

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void Viewport(Rect pixelRect)
		{
		}
	}

	public static class GUI
	{
		public static void Box(Rect position, string text)
		{
		}

		public static void Label(Rect position, string text)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void Space(float pixels)
		{
		}

		public static void Label(string text)
		{
		}

		public static bool Button(string text)
		{
			return false;
		}

		/// <summary>
		/// Gives back the text it was given, since no typing reaches it; Unity's GUILayout.TextArea
		/// returns the string as the user has edited it.
		/// </summary>
		public static string TextArea(string text)
		{
			return text;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue)
		{
			return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
		}

		public static int SelectionGrid(int selected, string[] texts, int xCount)
		{
			return selected;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public enum AnisotropicFiltering
	{
		Disable,
		Enable,
	}

	public static class QualitySettings
	{
		public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
	}

	// Standard Assets script that merges child meshes for drawing; with nothing drawn there is nothing to merge.
	public class CombineChildren : MonoBehaviour
	{
	}
}
