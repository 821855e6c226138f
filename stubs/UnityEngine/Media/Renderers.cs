// Stand-in for UnityEngine's renderers, MeshFilter and Mesh (Unity is not available here): holders of the materials,
// meshes, positions and flags set on them; `material` gives the renderer its own copy of the shared material as in
// Unity, bounds come from the mesh (a unit cube without one), mesh normals and bounds are really computed. Nothing is
// drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Renderer, filter and mesh data are kept only as values to read back. Shadow modes, property
	/// blocks and MarkDynamic change no output. Renderer bounds come only from a mesh, never from
	/// particles, line points or trails.
	/// </summary>
	public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool isEnabled = true;
		Material[] mats = new Material[0];
		[NonSerialized] readonly HashSet<Material> own = new HashSet<Material>();
		[NonSerialized] MaterialPropertyBlock block;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new[] { value }; else mats[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The renderer's own copy of material i, made on first use, as Unity does.
		Material Owned(int i)
		{
			if (mats[i] == null) mats[i] = new Material((Shader)null) { name = "Default-Material" };
			if (!own.Contains(mats[i]))
			{
				mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
				own.Add(mats[i]);
			}
			return mats[i];
		}
		public Material material
		{
			get { if (mats.Length == 0) mats = new Material[1]; return Owned(0); }
			set { sharedMaterial = value; if (value != null) own.Add(value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Owned(i); return (Material[])mats.Clone(); }
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties == null ? null : properties.Copy(); }

		internal virtual Mesh BoundsMesh { get { return GetComponent<MeshFilter>()?.sharedMesh; } }

		// World axis-aligned box of the mesh bounds (a unit cube without a mesh) under the transform.
		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh;
				Bounds local = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				Matrix4x4 toWorld = transform.localToWorldMatrix;
				Vector3 c = local.center, e = local.extents;
				var world = new Bounds(toWorld.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					world.Encapsulate(toWorld.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class ParticleSystemRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
		public Transform[] bones = new Transform[0];

		internal override Mesh BoundsMesh { get { return sharedMesh; } }

		// Without skinning, the baked mesh is the shared mesh's geometry.
		public void BakeMesh(Mesh mesh)
		{
			mesh.Clear();
			if (sharedMesh == null) return;
			mesh.vertices = sharedMesh.vertices;
			mesh.normals = sharedMesh.normals;
			mesh.uv = sharedMesh.uv;
			mesh.triangles = sharedMesh.triangles;
		}
	}

	/// <summary>
	/// In Unity a line's bounds enclose its points and width. This LineRenderer inherits the
	/// renderer's mesh-based bounds, so without a MeshFilter its bounds are a unit cube under the
	/// transform, whatever positions are set.
	/// </summary>
	public class LineRenderer : Renderer
	{
		List<Vector3> points = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };
		public bool useWorldSpace = true;
		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public int positionCount
		{
			get { return points.Count; }
			set
			{
				value = Math.Max(0, value);
				if (value < points.Count) points.RemoveRange(value, points.Count - value);
				while (points.Count < value) points.Add(Vector3.zero);
			}
		}
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= points.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			points[index] = position;
		}
		public Vector3 GetPosition(int index) { return index >= 0 && index < points.Count ? points[index] : Vector3.zero; }
		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < Math.Min(positions.Length, points.Count); i++) points[i] = positions[i];
		}
	}

	public class TrailRenderer : Renderer
	{
		/// <summary>
		/// Unity's TrailRenderer.Clear removes every point of the trail; here it does nothing,
		/// since this stub keeps no trail.
		/// </summary>
		public void Clear() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	/// <summary>
	/// Unity's BoneWeight carries four bone indices and four weights; this one has only the first
	/// index, so boneWeights hold no weights at all.
	/// </summary>
	public struct BoneWeight
	{
		public int boneIndex0;
	}

	public sealed class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		BoneWeight[] weights = new BoneWeight[0];
		Bounds box;

		public Mesh() { }

		// Like Unity, the getters hand out copies.
		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				value = value ?? new int[0];
				if (value.Length % 3 != 0 || value.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				tris = (int[])value.Clone();
			}
		}
		public BoneWeight[] boneWeights { get { return (BoneWeight[])weights.Clone(); } set { weights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); } }
		public Bounds bounds { get { return box; } }

		public void Clear()
		{
			verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; tris = new int[0]; weights = new BoneWeight[0];
			box = new Bounds();
		}
		public void MarkDynamic() { }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { box = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (Vector3 v in verts) b.Encapsulate(v);
			box = b;
		}

		// Each vertex gets the normalized sum of the normals of the triangles it belongs to.
		public void RecalculateNormals()
		{
			var sum = new Vector3[verts.Length];
			for (int t = 0; t + 2 < tris.Length; t += 3)
			{
				Vector3 a = verts[tris[t]], b = verts[tris[t + 1]], c = verts[tris[t + 2]];
				Vector3 n = Vector3.Cross(b - a, c - a);
				sum[tris[t]] += n; sum[tris[t + 1]] += n; sum[tris[t + 2]] += n;
			}
			for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
			norms = sum;
		}
	}
}
