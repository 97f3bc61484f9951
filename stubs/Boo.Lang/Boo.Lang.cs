// Stand-in for the Boo.Lang script runtime: only the members the game's scripts call,
// written for this build. Not the real runtime.
using System;
using System.Collections;

namespace Boo.Lang
{
	/// <summary>The script runtime's hash: a Hashtable.</summary>
	[Serializable]
	public class Hash : Hashtable
	{
	}

	/// <summary>Marks members the scripts treat as late-bound; carries no behaviour.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DuckTypedAttribute : Attribute
	{
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		/// <summary>value as type: returned as is when it already is one, else converted (numbers, text).</summary>
		public static object Coerce(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			return Convert.ChangeType(value, type);
		}

		/// <summary>Equality as the engine's scripts see it: a destroyed engine object equals null.</summary>
		public static bool EqualityOperator(object a, object b)
		{
			return a == null ? (b == null || b.Equals(null)) : a.Equals(b);
		}

		/// <summary>The text of both operands joined, as C# + does with a string.</summary>
		public static string op_Addition(object a, object b)
		{
			return string.Concat(a, b);
		}
	}
}
