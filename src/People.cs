/*
 * Plays the 14_FadeInOut clip on the assigned helm Animation when HideHelm is called.
 */
using UnityEngine;

public class People : MonoBehaviour
{
    [SerializeField]
    Animation m_helmAnim = null;

    public void HideHelm()
    {
        if (m_helmAnim != null)
            m_helmAnim.Play("14_FadeInOut");
    }
}
