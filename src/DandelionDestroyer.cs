/*
 * Follows the hero 1.13 units behind on x and passes any Dandelion-tagged collider it touches to
 * StreakContainer.DestroyStreak, with true as the second argument.
 */
using UnityEngine;

public class DandelionDestroyer : MonoBehaviour
{

    [SerializeField]
    GameObject m_hero = null;

    void OnTriggerEnter2D(Collider2D coll)
    {
		if(coll.gameObject.tag == "Dandelion")
		{
            StreakContainer.Instance.DestroyStreak(coll.gameObject.GetComponent<Dandelion>(), true);
		}
    }

	void Update()
	{
        if (m_hero)
            transform.position = new Vector3(m_hero.transform.position.x - 1.13f, transform.position.y, transform.position.z);
	}
}
