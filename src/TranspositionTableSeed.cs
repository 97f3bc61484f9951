/*
 * Holds one static array, empty at first, that any script can reach.
 */
using UnityEngine;

[System.Serializable]
public class TranspositionTableSeed : MonoBehaviour
{
	public static UnityScript.Lang.Array ie = new UnityScript.Lang.Array ();
}
