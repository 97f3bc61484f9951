// Stand-in for the Unity engine: scene objects, components and transforms. Not the real engine; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string n = "";
		public virtual string name { get => n; set => n = value; }
		internal virtual bool IsDead => destroyed;
		static bool Null(Object o) => (object)o == null || o.IsDead;
		public static bool operator ==(Object a, Object b) => Null(a) || Null(b) ? Null(a) && Null(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Null(o);
		public override bool Equals(object o) => o == null ? IsDead : o is Object u && this == u;
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Unlike Unity, which destroys at the end of the frame, the object is marked dead at once,
		/// and a component also leaves its object's list at once; DestroyImmediate ignores
		/// allowDestroyingAssets.
		/// </summary>
		public static void Destroy(Object o) { if ((object)o != null) o.Kill(); }
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) => Destroy(o);
		internal virtual void Kill() => destroyed = true;

		public static Object Instantiate(Object o, Vector3 position, Quaternion rotation)
		{
			var c = o.Copy();
			var t = c is GameObject g ? g.transform : (c as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return c;
		}
		internal virtual Object Copy() => (Object)MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		public Transform transform { get; }
		/// <summary>
		/// A plain field: switching it calls no OnEnable or OnDisable, unlike Unity's active
		/// setter.
		/// </summary>
		public bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			Player.objects.Add(this);
		}

		/// <summary>
		/// Unlike Unity, which returns null when no active object has the name, this also matches
		/// inactive objects and creates a new empty object when none matches.
		/// </summary>
		public static GameObject Find(string name) =>
			Player.objects.FirstOrDefault(o => !o.destroyed && o.name == name) ?? new GameObject(name);

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			Player.Fill(c);
			return Attach(c);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			comps.Add(c);
			Player.Added(c);
			return c;
		}

		/// <summary>The component of type t; a missing engine component (renderer, GUITexture...) is added blank.</summary>
		public Component GetComponent(Type t)
		{
			var c = comps.FirstOrDefault(t.IsInstanceOfType);
			if (c != null) return c;
			if (t == typeof(Renderer)) t = typeof(MeshRenderer);
			return t.Assembly == typeof(Object).Assembly && !t.IsAbstract && t != typeof(Transform) ? AddComponent(t) : null;
		}

		public Component[] GetComponentsInChildren(Type t)
		{
			var l = new List<Component>();
			Collect(t, l);
			// Inactive children and disabled components are included, which Unity leaves out by
			// default; with no match, the GetComponent fallback may add a blank engine component
			// rather than return an empty array.
			if (l.Count == 0 && GetComponent(t) is Component c) l.Add(c);
			return l.ToArray();
		}
		void Collect(Type t, List<Component> l)
		{
			l.AddRange(comps.Where(t.IsInstanceOfType));
			foreach (var ch in transform.children) ch.gameObject.Collect(t, l);
		}

		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public GUIText guiText => (GUIText)GetComponent(typeof(GUIText));
		public GUITexture guiTexture => (GUITexture)GetComponent(typeof(GUITexture));
		public AudioSource audio => (AudioSource)GetComponent(typeof(AudioSource));

		/// <summary>Calls method on every component that has it; logs when none has.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool hit = false;
			foreach (var c in comps.OfType<MonoBehaviour>().ToArray()) hit |= Player.Call(c, methodName, value);
			if (!hit) Player.Log("SendMessage " + methodName + " has no receiver!");
		}

		internal override void Kill()
		{
			destroyed = true;
			transform.parent?.children.Remove(transform);
			foreach (var ch in transform.children.ToArray()) ch.gameObject.Kill();
		}

		internal override Object Copy()
		{
			var g = new GameObject(name + "(Clone)");
			CopyTo(g);
			return g;
		}
		void CopyTo(GameObject g)
		{
			g.active = active;
			g.transform.localPosition = transform.localPosition;
			g.transform.localRotation = transform.localRotation;
			g.transform.localScale = transform.localScale;
			foreach (var c in comps) if (c != transform) g.Attach(c.Clone());
			foreach (var ch in transform.children)
			{
				var cg = new GameObject(ch.name);
				ch.gameObject.CopyTo(cg);
				cg.transform.SetParent(g.transform);
			}
		}
	}

	public abstract class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool awoken, started;
		internal override bool IsDead => destroyed || gameObject == null || gameObject.destroyed;
		public override string name { get => gameObject?.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.renderer;
		public GUIText guiText => gameObject.guiText;
		public GUITexture guiTexture => gameObject.guiTexture;
		public AudioSource audio => gameObject.audio;
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public Component[] GetComponentsInChildren(Type t) => gameObject.GetComponentsInChildren(t);
		public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
		internal override void Kill() { destroyed = true; gameObject?.comps.Remove(this); }
		internal override Object Copy() => ((GameObject)gameObject.Copy()).comps[gameObject.comps.IndexOf(this)];
		internal virtual Component Clone()
		{
			var c = (Component)MemberwiseClone();
			c.awoken = c.started = false;
			return c;
		}
	}

	public abstract class Behaviour : Component
	{
		public bool enabled = true;
	}

	public abstract class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;
		public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
		public Coroutine StartCoroutine_Auto(IEnumerator routine) => Player.StartCoroutine(this, routine);
	}

	/// <summary>Position, rotation and scale relative to the parent, with real vector and quaternion maths.</summary>
	public sealed class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform p;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting keeps the world position and rotation, as Unity does.</summary>
		public Transform parent
		{
			get => p;
			set { var pos = position; var rot = rotation; SetParent(value); position = pos; rotation = rot; }
		}
		internal void SetParent(Transform t)
		{
			p?.children.Remove(this);
			p = t;
			t?.children.Add(this);
		}
		Vector3 Lossy => p == null ? localScale : Vector3.Scale(p.Lossy, localScale);
		public Vector3 position
		{
			get => p == null ? localPosition : p.position + p.rotation * Vector3.Scale(p.Lossy, localPosition);
			set
			{
				if (p == null) { localPosition = value; return; }
				Vector3 v = Quaternion.Inverse(p.rotation) * (value - p.position), s = p.Lossy;
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get => p == null ? localRotation : p.rotation * localRotation;
			set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
		}
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		/// <summary>Moves along the transform's own axes.</summary>
		public void Translate(Vector3 translation) => position += rotation * translation;
	}
}
