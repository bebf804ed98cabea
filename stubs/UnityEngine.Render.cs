// Stand-in for the Unity engine (UnityEngine): rendering, images and animation. They keep their values and draw
// nothing; textures, sprites, materials and meshes are blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public Color backgroundColor { get; set; }
		public static Camera main => Engine.Live.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);

		// A perspective projection (60 degrees high): the world point through that pixel at depth position.z.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unit = MathF.Tan(MathF.PI / 6f) / (Screen.height / 2f);
			return transform.position + transform.rotation * new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, 1f) * position.z;
		}

		public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f)) - transform.position);
	}

	public class Shader : Object
	{
		static readonly List<string> ids = new List<string>();
		public static int PropertyToID(string name)
		{
			if (!ids.Contains(name)) ids.Add(name);
			return ids.IndexOf(name);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureOffset { get; set; }
		public int renderQueue { get; set; } = 2000;
		internal Material() { }
		public void SetFloat(int nameID, float value) => floats[nameID] = value;
		public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
	}

	public class Renderer : Component
	{
		Material[] mats;
		public Material material
		{
			get { mats ??= new[] { new Material() }; return mats[0]; }
			set { mats ??= new Material[1]; mats[0] = value; }
		}
		public Material[] materials
		{
			get { mats ??= new[] { new Material() }; return (Material[])mats.Clone(); }
			set => mats = (Material[])value.Clone();
		}
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[2];
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Vector3 GetPosition(int index) => points[index];
		public int GetPositions(Vector3[] positions)
		{
			int n = Math.Min(positions.Length, points.Length);
			Array.Copy(points, positions, n);
			return n;
		}
		public void SetPosition(int index, Vector3 position)
		{
			// An index past the end grows the line here. Unity's LineRenderer reports an
			// out-of-bounds error unless positionCount was raised first.
			if (index >= points.Length) Array.Resize(ref points, index + 1);
			points[index] = position;
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public void RecalculateNormals() { }
		public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
		internal int[] triangles = new int[0];
		public void SetTriangles(List<int> triangles, int submesh) => this.triangles = triangles.ToArray();
		public void SetTriangles(int[] triangles, int submesh) => this.triangles = (int[])triangles.Clone();
		public void SetUVs(int channel, List<Vector2> uvs) { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh meshValue;
		public Mesh mesh { get => meshValue ??= new Mesh(); set => meshValue = value; }
	}

	public class Collider : Component { }
	public sealed class MeshCollider : Collider { }

	public sealed class Skybox : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public static Texture2D whiteTexture { get; } = new Texture2D(4, 4);
		Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from a PNG or JPEG header; no pixels are kept.
		public bool LoadImage(byte[] data)
		{
			if (data is null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 8 < data.Length;)
			{
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
				if (marker >= 0xC0 && marker <= 0xC3)
				{
					height = (data[i + 5] << 8) | data[i + 6];
					width = (data[i + 7] << 8) | data[i + 8];
					return true;
				}
				i += 2 + len;
			}
			return false;
		}
	}

	public sealed class Sprite : Object { }

	// Immediate-mode drawing: nothing is drawn.
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class ScreenCapture
	{
		// A 1x1 PNG.
		static readonly byte[] blankPng = Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		/// <summary>
		/// The fixed blank image is written at once. Unity saves what was rendered, after the frame
		/// ends.
		/// </summary>
		public static void CaptureScreenshot(string filename) => File.WriteAllBytes(filename, blankPng);
	}

	public sealed class ParticleSystem : Component
	{
		Color startColorValue = Color.white;
		float startSizeValue = 1f;
		Vector3 shapePosition;

		public MainModule main => new MainModule(this);
		public ShapeModule shape => new ShapeModule(this);
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule();
		public void Emit(int count) { }
		public void Play() { }
		public void Stop() { }

		public struct MinMaxCurve
		{
			public float constant;
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
		}

		public struct MinMaxGradient
		{
			public Color color;
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
		}

		// The modules write through to their system, as Unity's do.
		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxGradient startColor { get => ps.startColorValue; set => ps.startColorValue = value.color; }
			public MinMaxCurve startSize { get => ps.startSizeValue; set => ps.startSizeValue = value.constant; }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public Vector3 position { get => ps.shapePosition; set => ps.shapePosition = value; }
		}

		public struct VelocityOverLifetimeModule { }
	}

	public sealed class AnimationClip : Object { }
	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		/// <summary>
		/// No state is entered and no parameter is kept. Unity's Animator runs these through the
		/// controller's state machine.
		/// </summary>
		public void Play(string stateName) { }
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { }
	}
}
