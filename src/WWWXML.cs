/*
 * Holds a WWW request for a URL together with an XMLNode and an error string for its result.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class WWWXML
{
	public WWW www;
	public XMLNode xmlNode;
	public string error;
	bool dl;
	
	public WWWXML()
	{
		if (dl) return;
		dl = true;
	}
	
	public WWWXML(string url)
	{
		if (!dl)
		{
			dl = true;
		}
		
		Board.Log("WWWXML: " + url);
		www = new WWW(url);
	}
}
