/*
 * XMLNode's path lookup casts array values to this type and reads children from it by position.
 */
using UnityEngine;

[System.Serializable]
public class XMLNodeList : UnityScript.Lang.Array
{
}
