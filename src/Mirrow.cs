/*
 * A Stalagmite that plays 5_SpriteFadeIn on its assigned Animation when ShowClothe is called.
 */
using UnityEngine;

public class Mirrow : Stalagmite
{
    [SerializeField]
    Animation m_clotheAnim = null;

    public void ShowClothe()
    {
        if (m_clotheAnim != null)
            m_clotheAnim.Play("5_SpriteFadeIn");
    }
}
