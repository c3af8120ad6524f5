// Stand-in for the engine (Unity): renderers, materials, text, particles, animators, cameras, screen and GUI.
// Nothing is drawn: these hold the data the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class MovieTexture : Texture {
		public AudioClip audioClip;
		public bool loop;
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
	public class Sprite : Object { }
	public class Font : Object { }

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public Material() { }
		public Material(Material source) {
			color = source.color; mainTexture = source.mainTexture; name = source.name;
			offsets = new Dictionary<string, Vector2>(source.offsets); scales = new Dictionary<string, Vector2>(source.scales);
		}
		public Vector2 GetTextureOffset(string property) { return offsets.TryGetValue(property, out Vector2 v) ? v : Vector2.zero; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
		public Vector2 GetTextureScale(string property) { return scales.TryGetValue(property, out Vector2 v) ? v : Vector2.one; }
		public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		[NonSerialized] bool ownMaterial;
		/// <summary>As in the engine, the first use gives this renderer its own copy of the shared material.</summary>
		public Material material {
			get { if (!ownMaterial) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; } return sharedMaterial; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class TrailRenderer : Renderer { }
	public class LineRenderer : Renderer {
		public Color startColor = Color.white, endColor = Color.white;
		public Vector3[] positions = new Vector3[2];
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public enum TextAnchor { MiddleCenter = 4 }
	public enum FontStyle { Bold = 1 }
	public class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public TextAnchor anchor;
	}

	public class ParticleSystem : Component {
		public Color startColor = Color.white;
		public float startSize = 1f;
		public bool enableEmission = true;
		/// <summary>
		/// Play and Stop do nothing here, whereas Unity starts and stops the system's emission.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	public class Animator : Behaviour {
		public float speed = 1f;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		/// <summary>The triggers set, in order, as the stand-in's record of what was asked to play.</summary>
		public readonly List<string> triggers = new List<string>();
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetTrigger(string name) { triggers.Add(name); parameters[name] = true; }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		/// <summary>
		/// Here aspect is always the screen's width over its height and cannot be set. Unity lets a
		/// camera's aspect be assigned.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public static Camera main {
			get {
				foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}
		/// <summary>
		/// Every camera is treated as orthographic here. Unity uses a perspective projection for a
		/// perspective camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			Vector3 o = transform.position
				+ transform.right * ((p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect)
				+ transform.up * ((p.y / Screen.height - 0.5f) * 2f * orthographicSize);
			return o + transform.forward * p.z;
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			Vector3 d = w - transform.position;
			return new Vector3((Vector3.Dot(d, transform.right) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
				(Vector3.Dot(d, transform.up) / (2f * orthographicSize) + 0.5f) * Screen.height, Vector3.Dot(d, transform.forward));
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}

	public struct Resolution {
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height; }
	}
	public static class Screen {
		/// <summary>
		/// This is a fixed list of three modes, whereas Unity reports the modes the display
		/// supports.
		/// </summary>
		static readonly Resolution[] modes = {
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
		/// <summary>
		/// These are assignable fields here. In Unity, Screen.width and Screen.height are read-only
		/// and change through SetResolution or the window.
		/// </summary>
		public static int width = 1280, height = 720;
		public static bool fullScreen;
		public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { SetResolution(1280, 720, false); QualitySettings.SetQualityLevel(5); QualitySettings.vSyncCount = 1; }
	}
	public static class QualitySettings {
		public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 5;
		public static int vSyncCount = 1;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public class GUIStyleState { public Color textColor = Color.black; }
	public class GUIStyle {
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}
	public static class GUI {
		/// <summary>The labels drawn this frame, as the stand-in's record of what the GUI shows.</summary>
		public static readonly List<string> labels = new List<string>();
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}
}
