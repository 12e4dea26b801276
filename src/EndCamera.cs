/*
 * Publishes the assigned camera through the static MovieCamera field when this object awakes.
 */
using UnityEngine;

public class EndCamera : MonoBehaviour
{
    [SerializeField]
    Camera m_endCamera = null;
    public static Camera MovieCamera = null;

    void Awake()
	{
        MovieCamera = m_endCamera;
	}
}
