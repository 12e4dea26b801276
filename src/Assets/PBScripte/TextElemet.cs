/*
 * Plain data for one text: its words, position, time and size.
 */
using UnityEngine;

public class TextElemet
{
	public string Text;
	public Vector3 Position;
	public float Time;
	public int Size;
}
