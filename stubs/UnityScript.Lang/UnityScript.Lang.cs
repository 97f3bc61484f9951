// Stand-in for the UnityScript.Lang script runtime: only the members the game's scripts call,
// written for this build. Not the real runtime.
using System;
using System.Collections;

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
}
