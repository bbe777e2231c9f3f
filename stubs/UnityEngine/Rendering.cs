// Stand-in of the Unity engine (UnityEngine): renderers, materials, shaders, textures and meshes; they hold their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material[] _materials = new Material[0];
		private bool _instanced;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// The renderer's own copy of its first material, made on first use; a renderer without one gets a blank material.
		/// </summary>
		public Material material
		{
			get {
				if (_materials.Length == 0 || _materials[0] == null) {
					_materials = new[] { new Material(Shader.Find("Diffuse")) };
					_instanced = true;
				} else if (!_instanced) {
					_materials[0] = new Material(_materials[0]);
					_instanced = true;
				}
				return _materials[0];
			}
			set {
				sharedMaterial = value;
				_instanced = true;
			}
		}

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set {
				if (_materials.Length == 0) {
					_materials = new Material[1];
				}
				_materials[0] = value;
				_instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
		}

		/// <summary>
		/// The world box of the mesh of the MeshFilter (or skinned mesh), or an empty box at the position.
		/// </summary>
		public Bounds bounds
		{
			get {
				Mesh mesh = _Mesh();
				if (mesh == null) {
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh._bounds;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++) {
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				}
				return world;
			}
		}

		internal virtual Mesh _Mesh()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null ? filter.sharedMesh : null;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		internal override Mesh _Mesh()
		{
			return sharedMesh;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		internal int _renderQueue = 2000;

		private Shader()
		{
		}

		/// <summary>
		/// Shaders are not written: every name gives its own blank shader, the same one each time.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader)) {
				shader = new Shader();
				shader.name = name;
				shader._renderQueue = name.Contains("Transparent") ? 3000 : 2000;
				_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, object> _properties = new Dictionary<string, object>();
		private Shader _shader;
		private int _renderQueue = -1;

		public Material(Shader shader)
		{
			_shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			_shader = source._shader;
			_renderQueue = source._renderQueue;
			_properties = new Dictionary<string, object>(source._properties);
			name = source.name;
		}

		internal override Object _Copy()
		{
			Material copy = (Material)base._Copy();
			copy._properties = new Dictionary<string, object>(_properties);
			return copy;
		}

		public Shader shader
		{
			get { return _shader; }
			set { _shader = value; }
		}

		/// <summary>
		/// The shader's queue (3000 for a transparent one, else 2000) until set.
		/// </summary>
		public int renderQueue
		{
			get { return _renderQueue >= 0 ? _renderQueue : _shader != null ? _shader._renderQueue : 2000; }
			set { _renderQueue = value; }
		}

		public Color color
		{
			get { return _Get("_Color", Color.white); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return _Get<Texture>("_MainTex", null); }
			set { _properties["_MainTex"] = value; }
		}

		private T _Get<T>(string key, T defaultValue)
		{
			object value;
			return _properties.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public void SetColor(string propertyName, Color color)
		{
			_properties[propertyName] = color;
		}

		public void SetFloat(string propertyName, float value)
		{
			_properties[propertyName] = value;
		}

		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public class Texture : Object
	{
		internal int _width;

		public int width
		{
			get { return _width; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			_width = width;
		}

		/// <summary>
		/// Takes the width from a PNG or JPEG header; the pixels are not decoded.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null) {
				return false;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G') {
				_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				return true;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8) {
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF) {
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xC3) {
						_width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			return false;
		}
	}

	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];
		internal Bounds _bounds;

		internal override Object _Copy()
		{
			Mesh copy = (Mesh)base._Copy();
			copy._vertices = (Vector3[])_vertices.Clone();
			copy._uv = (Vector2[])_uv.Clone();
			copy._triangles = (int[])_triangles.Clone();
			return copy;
		}

		/// <summary>
		/// Setting the vertices sets the bounds around them.
		/// </summary>
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set {
				_vertices = (Vector3[])value.Clone();
				_bounds = _vertices.Length > 0 ? new Bounds(_vertices[0], Vector3.zero) : new Bounds();
				foreach (Vector3 v in _vertices) {
					_bounds.Encapsulate(v);
				}
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = (Vector2[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set {
				foreach (int index in value) {
					if (index < 0 || index >= _vertices.Length) {
						Debug.LogError("Mesh.triangles is out of bounds.");
						return;
					}
				}
				_triangles = (int[])value.Clone();
			}
		}

		public int vertexCount
		{
			get { return _vertices.Length; }
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh _mesh;
		private bool _instanced;

		/// <summary>
		/// The filter's own copy of its mesh, made on first use; a filter without one gets an empty mesh.
		/// </summary>
		public Mesh mesh
		{
			get {
				if (_mesh == null) {
					_mesh = new Mesh();
					_instanced = true;
				} else if (!_instanced) {
					_mesh = (Mesh)_mesh._Copy();
					_instanced = true;
				}
				return _mesh;
			}
		}

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set {
				_mesh = value;
				_instanced = false;
			}
		}
	}
}
