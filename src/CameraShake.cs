/*
 * Plays the CameraShake clip on this object's Animation through a static Instance; a later
 * instance logs an error but still replaces the first.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private static CameraShake _instance;

    public static CameraShake Instance
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance != null)
            Debugging.Error("CameraShake is a singleton");

        _instance = this;
    }

    public void Shake()
    {
        GetComponent<Animation>().Play("CameraShake");
    }
}
