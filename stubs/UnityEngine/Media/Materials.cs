// Stand-in for UnityEngine's Material, MaterialPropertyBlock and Shader (Unity is not available here): plain holders
// of named shader properties, so that what is set reads back; nothing is shaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
		internal static void Reset() { found.Clear(); globals.Clear(); }

		/// <summary>
		/// Any name gives a shader here, made on first use and kept for later calls. Unity's
		/// Shader.Find gives null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s) || s == null) found[name] = s = new Shader { name = name };
			return s;
		}
		public static void SetGlobalTexture(string name, Texture value) { globals[name] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[name] = value; }
	}

	// Named values of the kinds a shader takes; lists rather than a dictionary so that copies of assets keep them.
	[Serializable]
	internal sealed class PropertyTable
	{
		public List<string> names = new List<string>();
		public List<object> values = new List<object>();

		public void Set(string name, object value)
		{
			int i = names.IndexOf(name);
			if (i >= 0) values[i] = value;
			else { names.Add(name); values.Add(value); }
		}
		public bool Has(string name) { return names.Contains(name); }
		public object Get(string name) { int i = names.IndexOf(name); return i >= 0 ? values[i] : null; }
		public float GetFloat(string name) { object v = Get(name); return v is float f ? f : v is int n ? n : 0f; }
		public Vector4 GetVector(string name)
		{
			switch (Get(name))
			{
				case Vector4 v: return v;
				case Color c: return new Vector4(c.r, c.g, c.b, c.a);
				case float f: return new Vector4(f, f, f, f);
				default: return default(Vector4);
			}
		}
		public Color GetColor(string name) { Vector4 v = GetVector(name); return new Color(v.x, v.y, v.z, v.w); }
		public void CopyFrom(PropertyTable other)
		{
			names = new List<string>(other?.names ?? new List<string>());
			values = new List<object>(other?.values ?? new List<object>());
		}
	}

	public class Material : Object
	{
		public Shader shader;
		/// <summary>
		/// Starts at 2000 whatever the shader is. In Unity, a material with no queue of its own
		/// reports its shader's render queue.
		/// </summary>
		public int renderQueue = 2000;
		PropertyTable props = new PropertyTable();

		Material() { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			props.CopyFrom(source.props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		/// <summary>
		/// True here only for names set on this material (directly or through a texture's _ST
		/// entry), and for _Color and _MainTex. Unity answers from the properties the shader
		/// declares.
		/// </summary>
		public bool HasProperty(string name) { return props.Has(name) || props.Has(name + "_ST") || name == "_Color" || name == "_MainTex"; }
		public void SetFloat(string name, float value) { props.Set(name, value); }
		public float GetFloat(string name) { return props.GetFloat(name); }
		public void SetColor(string name, Color value) { props.Set(name, value); }
		public Color GetColor(string name) { return props.Has(name) ? props.GetColor(name) : name == "_Color" ? Color.white : Color.clear; }
		public void SetTexture(string name, Texture value) { props.Set(name, value); }
		public Texture GetTexture(string name) { return props.Get(name) as Texture; }

		// Unity keeps a texture's scale and offset together in "<name>_ST" = (scale.x, scale.y, offset.x, offset.y).
		Vector4 ST(string name) { return props.Has(name + "_ST") ? props.GetVector(name + "_ST") : new Vector4(1, 1, 0, 0); }
		public void SetTextureOffset(string name, Vector2 value) { Vector4 st = ST(name); props.Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
		Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
		void SetTextureScale(string name, Vector2 value) { Vector4 st = ST(name); props.Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
		Vector2 GetTextureScale(string name) { Vector4 st = ST(name); return new Vector2(st.x, st.y); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) throw new ArgumentNullException(nameof(mat));
			for (int i = 0; i < mat.props.names.Count; i++) props.Set(mat.props.names[i], mat.props.values[i]);
		}
	}

	public sealed class MaterialPropertyBlock
	{
		readonly PropertyTable props = new PropertyTable();

		public void SetFloat(string name, float value) { props.Set(name, value); }

		internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.props.CopyFrom(props); return b; }
	}
}
