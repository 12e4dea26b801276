/*
 * Removes this object at Start when a Root instance already exists.
 */
using UnityEngine;

public class DestroyOnStart : MonoBehaviour
{
    void Start()
	{
        if (Root.Instance != null)
            Destroy(gameObject);
	}
}
