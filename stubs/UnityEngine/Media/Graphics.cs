// Stand-in for UnityEngine's Graphics, GL, Gizmos, GUI and SystemInfo (Unity is not available here): Blit copies
// pixels and GL.Clear fills the active RenderTexture; everything else draws nothing (the values set are kept).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class Graphics
	{
		// Copies the source pixels (scaled) into dest; the material's shader cannot run here and is not applied.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
			if (source == null || dest == null) return;
			source.CopyScaledTo(dest);
		}
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null) { }
		public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count = -1, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f)
		{
			RenderTexture target = RenderTexture.active;
			if (!clearColor || target == null) return;
			Color32 c = backgroundColor;
			Color32[] p = target.Pixels;
			for (int i = 0; i < p.Length; i++) p[i] = c;
		}
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void Label(Rect position, string text) { }
	}

	public static class SystemInfo
	{
		public static bool supportsInstancing = true;
	}
}
