/*
 * Destroys its own object 0.01 s after its trigger touches anything with one of seven listed tags,
 * such as Obstacle, Hill or PaperPlane.
 */
using UnityEngine;

public class ObjectCollider : MonoBehaviour {
    
	void OnTriggerEnter2D( Collider2D coll )
	{
        if (coll.gameObject.tag == "Mirrow" ||
            coll.gameObject.tag == "Obstacle" ||
            coll.gameObject.tag == "People" ||
            coll.gameObject.tag == "WindHair" ||
            coll.gameObject.tag == "Hill" ||
            coll.gameObject.tag == "Mill" ||
            coll.gameObject.tag == "PaperPlane")
        {
            Object.Destroy(this.gameObject, 0.01f);
        }
	}
}
