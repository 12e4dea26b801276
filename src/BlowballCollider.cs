/*
 * Handles a blowball's trigger hits with anything tagged other than Untagged, Hero or Mirrow. An
 * Obstacle ends the blowball and its streak with a crash effect. Other tagged objects are
 * destroyed unless they carry a PaperPlaneObject.
 */
using UnityEngine;

public class BlowballCollider : MonoBehaviour {

    public BlowballType m_Type;

	void OnTriggerEnter2D( Collider2D coll )
	{
		if( coll.gameObject.tag != "Untagged" 
            && coll.gameObject.tag != "Hero"
			&& coll.gameObject.tag != "Mirrow" ){

            // obstacle collision
            if (coll.gameObject.tag == "Obstacle") {

                // destroy streak dandelions
                StreakContainer.Instance.DestroyStreak(GetComponent<Dandelion>(), false);
                

                // The crash effect is parented to the obstacle at its origin so it moves with it,
                // and it is destroyed after 1.3 s.
                GameObject go = Instantiate( FindObjectOfType<WitchCollider>().m_CrashVFX );
                Object.Destroy( gameObject, 0.01f );

                if( go != null )
                {
                    go.transform.parent = coll.transform;
                    go.transform.localPosition = Vector3.zero;
                    Object.Destroy( go, 1.3f);
                }

            }

            // object collision
            else
            {
                // this object has some sort of mirror-effect... get out of here
                if (coll.GetComponent<PaperPlaneObject>() || coll.GetComponentInParent<PaperPlaneObject>()) {
                    return;
                }
                // When a ParentLinker exists, its linked m_Parent is destroyed instead of the hit
                // collider's own object.
                var parent = coll.gameObject.GetComponent<ParentLinker>();
                if( parent )
                {
                    Object.Destroy( parent.m_Parent, 0.01f );
                
                }else
                {
                    Object.Destroy( coll.gameObject, 0.01f );
                }
            }
		}
	}
}
