/*
 * Serializable character entry; Range limits level to 1–255 in the Inspector only.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

[System.Serializable]
public struct CharacterSpec {
	public string id;
	[Range(1, 255)]
	public int level;
	public List<string> abilities;
}
