// Stand-in for the engine's rendering types: UnityEngine.Texture, Texture2D, Material, Mesh, MeshFilter, Renderer,
// MeshRenderer, ParticleSystem and Gizmos. Nothing is drawn: they keep the values the code sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		// Shelf-packs the textures into this one (as large as needed, a power of two up to maxSize on each side;
		// halves every texture while they do not fit) and returns each texture's place in 0..1 units.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
		{
			int[] order = new int[textures.Length];
			for (int i = 0; i < order.Length; i++) order[i] = i;
			Array.Sort(order, (a, b) => textures[b].height.CompareTo(textures[a].height));

			for (float scale = 1f; ; scale *= 0.5f)
			{
				for (int size = 1; size <= maximumAtlasSize; size *= 2)
				{
					int[] px = new int[textures.Length], py = new int[textures.Length];
					int x = 0, y = 0, shelf = 0;
					bool fits = true;
					foreach (int i in order)
					{
						int w = (int)Math.Ceiling(textures[i].width * scale), h = (int)Math.Ceiling(textures[i].height * scale);
						if (x > 0 && x + w > size)
						{
							x = 0;
							y += shelf + padding;
							shelf = 0;
						}
						if (x + w > size || y + h > size)
						{
							fits = false;
							break;
						}
						px[i] = x;
						py[i] = y;
						x += w + padding;
						shelf = Math.Max(shelf, h);
					}
					if (!fits) continue;

					width = height = size;
					Rect[] rects = new Rect[textures.Length];
					for (int i = 0; i < textures.Length; i++)
						rects[i] = new Rect((float)px[i] / size, (float)py[i] / size,
							(float)Math.Ceiling(textures[i].width * scale) / size, (float)Math.Ceiling(textures[i].height * scale) / size);
					return rects;
				}
			}
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		// The renderer this material is the own copy of, if any.
		internal Renderer owner;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material()
		{
		}

		// A copy of source (what a renderer's own material starts as).
		public Material(Material source)
		{
			name = source.name + " (Instance)";
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		// Box around the vertices, in the mesh's own space.
		public Bounds bounds
		{
			get
			{
				if (vertices == null || vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices)
				{
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		// This renderer's own copy of the shared material, made on first use; from then on it is also the
		// shared material, as in the engine. (A clone that shares it makes its own copy in turn.)
		public Material material
		{
			get
			{
				if (sharedMaterial == null || sharedMaterial.owner != this)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					sharedMaterial.owner = this;
				}
				return sharedMaterial;
			}
		}

		public Material[] materials { get { return new Material[] { material }; } }

		// World-space box: the mesh of a MeshFilter on the same object, otherwise a unit square, scaled by the
		// object's scale around its position.
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh != null && f.sharedMesh.vertices.Length > 0
					? f.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(local.size, s);
				return new Bounds(transform.position + Vector3.Scale(local.center, s),
					new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	// Emits nothing; it is alive for `duration` seconds of game time after Play.
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float duration = 1f;
		bool playing;
		float startTime;

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public bool IsAlive()
		{
			return playing && Time.time - startTime < duration;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
