/*
 * A serializable wrapper that holds one Texture2D reference in t.
 */
using System;
using UnityEngine;

[Serializable]
public class Texture2DContainer
{
	public Texture2D t;
}
