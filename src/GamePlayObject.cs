/*
 * Data-only component exposing class, layer, probability values and a minimum distance (default
 * 5).
 */
using UnityEngine;

public class GamePlayObject : MonoBehaviour
{
	public ObjectClass ObjectClass;
	public int Probability;
	public LayerType Layer;
	public int ProbabilityValue;
	public float MinDist = 5f;
	
}
