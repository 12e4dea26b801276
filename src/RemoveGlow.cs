/*
 * Deactivates the assigned glow object when DisableGlow is called.
 */
using UnityEngine;

public class RemoveGlow : MonoBehaviour
{
    [SerializeField]
    GameObject m_Glow = null;

    public void DisableGlow()
    {
        m_Glow.SetActive(false);
    }
}
