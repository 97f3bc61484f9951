// Stand-in for the UnityScript.Lang script runtime: only the members the game's scripts call,
// written for this build. Not the real runtime.
using System;
using System.Collections;
using System.Reflection;

namespace UnityScript.Lang
{
	/// <summary>The scripts' growable array: an ArrayList with a length.</summary>
	[Serializable]
	public class Array : ArrayList
	{
		public Array()
		{
		}

		/// <summary>An array of length empty slots.</summary>
		public Array(int length)
		{
			for (int i = 0; i < length; i++)
				Add(null);
		}

		public int length
		{
			get { return Count; }
		}

		/// <summary>A typed copy (e.g. float[]); empty slots stay the type's default.</summary>
		public System.Array ToBuiltin(Type type)
		{
			System.Array a = System.Array.CreateInstance(type, Count);
			for (int i = 0; i < Count; i++)
				if (this[i] != null)
					a.SetValue(type.IsInstanceOfType(this[i]) ? this[i] : Convert.ChangeType(this[i], type), i);
			return a;
		}
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value)
		{
			return int.Parse(value);
		}
	}

	public static class Extensions
	{
		public static int get_length(string s)
		{
			return s.Length;
		}

		public static int get_length(System.Array a)
		{
			return a.Length;
		}
	}

	public static class UnityRuntimeServices
	{
		/// <summary>An enumerator over a collection; over a list it lets Update write the current slot back.</summary>
		public static IEnumerator GetEnumerator(object collection)
		{
			if (collection is IList list)
				return new ListEnumerator(list);
			return ((IEnumerable)collection).GetEnumerator();
		}

		/// <summary>Reads a public property or field by name.</summary>
		public static object GetProperty(object target, string name)
		{
			Type t = target.GetType();
			PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			if (p != null)
				return p.GetValue(target);
			FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			if (f != null)
				return f.GetValue(target);
			throw new MissingMemberException(t.FullName, name);
		}

		/// <summary>Writes value back to the slot the enumerator stands on (for value types changed in a loop).</summary>
		public static void Update(IEnumerator e, object value)
		{
			if (e is ListEnumerator le && !ReferenceEquals(le.Current, value))
				le.List[le.Index] = value;
		}

		private class ListEnumerator : IEnumerator
		{
			public readonly IList List;
			public int Index = -1;

			public ListEnumerator(IList list)
			{
				List = list;
			}

			public object Current
			{
				get { return List[Index]; }
			}

			public bool MoveNext()
			{
				return ++Index < List.Count;
			}

			public void Reset()
			{
				Index = -1;
			}
		}
	}
}
