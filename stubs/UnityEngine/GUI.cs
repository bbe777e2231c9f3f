// Stand-in of the Unity engine (UnityEngine): immediate-mode GUI, GUIText, GL and Gizmos; they draw nothing.

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static Color contentColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public static class GUIUtility
	{
		/// <summary>
		/// GUI.matrix becomes: move the pivot to the origin, scale, move back, then the previous matrix.
		/// </summary>
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1f))
				* Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0f, 0f, angle), Vector3.one)
				* Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text = "";
	}

	/// <summary>
	/// Draws nothing: its calls are taken and dropped.
	/// </summary>
	public static class GL
	{
		public const int LINES = 1;
		public const int QUADS = 7;

		public static void PushMatrix()
		{
		}

		public static void PopMatrix()
		{
		}

		public static void LoadOrtho()
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Color(UnityEngine.Color c)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
