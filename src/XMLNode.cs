/*
 * Looks up values in a hash of parsed XML children by a path whose parts are split on ">". When a
 * key leads to an array, the next part is parsed as an index into that list. The typed getters
 * cast the result and return null when the type does not match.
 */
using UnityEngine;

[System.Serializable]
public class XMLNode : Boo.Lang.Hash
{
	public virtual XMLNodeList GetNodeList (string path) 
	{
		return GetObject(path) as XMLNodeList;
	}

	public virtual XMLNode GetNode (string path) 
	{
		return GetObject(path) as XMLNode;
	}

	public virtual string GetValue (string path) 
	{
		return GetObject(path) as string;
	}
	
	// Utility
	[Boo.Lang.DuckTyped]
	private object GetObject (string path) 
	{
		// For example, "a>0>b" gives the key a, then index 0, then the key b.
		string [] keys = path.Split (">" [0] );
		XMLNode node = this;
		XMLNodeList nodeList = null;
		var inList = false;
		object obj = null;
		for (var i = 0; i < keys.Length; i++) 
		{
			if (inList)
			{
				object o = nodeList[UnityScript.Lang.UnityBuiltins.parseInt (keys [i])];
				node = (XMLNode)o;
				obj = o;
				inList = false;
			}
			else
			{
				obj = node[keys [i]];
				if (obj is UnityScript.Lang.Array)
				{
					nodeList = (XMLNodeList)obj;
					inList = true;	
				}
				else
				{
					// If there are more keys and the obj isnt an Array, then fail
					if (i != keys.Length -1)
					{
						var attempted = "";
						
						for (var j = 0; j <= i; j++)
						{
							attempted += ">" + keys[j];
						}
						
						Board.Log ("xml path search truncated. Wanted: " + path + " got: " + attempted);
					}
					return obj;
				}
			}
		}
		
		// When the path ends on an array key, the whole list is returned.
		if (inList)
			return nodeList;
			
		return node;
	}
}
