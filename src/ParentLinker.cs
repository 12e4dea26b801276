/*
 * Component that holds one assignable GameObject reference, named as a parent.
 */
using UnityEngine;

public class ParentLinker : MonoBehaviour {
    public GameObject m_Parent;
}
