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
