// Stand-in for the Unity engine: the engine's components and assets, blank and drawing nothing. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first camera in the scene.</summary>
		public static Camera main => Player.Live().OfType<Camera>().FirstOrDefault();
		public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
	}

	public abstract class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = { new Material() };
		public Material material { get => materials[0]; set => materials[0] = value; }
		internal override Component Clone()
		{
			var r = (Renderer)base.Clone();
			r.materials = materials.Select(m => (Material)m.Copy()).ToArray();
			return r;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	/// <summary>Plays nothing: there is no sound device.</summary>
	public class AudioSource : Behaviour
	{
		public bool loop;
		public bool isPlaying => false;
		public void Play() { }
		public void Stop() { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
	}

	public class Collider : Component { }

	public abstract class GUIElement : Behaviour { }

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public Vector2 pixelOffset;
	}

	/// <summary>The on-screen keyboard; the host's typed line goes into the open one and submits it.</summary>
	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard open;
		public string text = "";
		public bool done { get; internal set; }
		public bool active { get => open == this; set => open = value ? this : open == this ? null : open; }
		public static TouchScreenKeyboard Open(string text) => open = new TouchScreenKeyboard { text = text ?? "" };
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class Font : Object { }

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
		public float fixedWidth, fixedHeight;
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle horizontalSliderThumb = new GUIStyle();
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		/// <summary>The skin's style of that name (a blank one the first time it is asked for).</summary>
		public GUIStyle GetStyle(string styleName) =>
			styles.TryGetValue(styleName, out var s) ? s : styles[styleName] = new GUIStyle();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum TimeScope { Today, Week, AllTime }
}
