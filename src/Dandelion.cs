/*
 * A collectible that adds a point when picked up, leaves its parent and glides toward m_target for
 * at most 1.5 seconds. Its blue channel marks whether it belongs to a streak.
 */
using System.Collections;
using UnityEngine;

public class Dandelion : ObstacleObject
{
    public Transform m_target = null;
    [SerializeField]
    GameObject m_starDust = null;

    GameObject m_root = null;
    Root rootScript;

    Color[] m_colors;
    public int streakNum = -1;

    IEnumerator FlyToTargetCo()
	{
        if (m_target == null)
            yield break;

        if (m_starDust != null)
            m_starDust.SetActive(true);

        // Each fixed step closes 3 * fixedDeltaTime of the gap (6% at a 0.02 s step). The loop
        // stops within 0.5 units of the target or after 1.5 s, and the line after it snaps the
        // dandelion onto the target.
        float endTime = Time.time + 1.5f;
        while ((transform.position - m_target.transform.position).magnitude > 0.5f && endTime > Time.time)
		{
			transform.position = Vector3.Lerp(transform.position, m_target.transform.position, Time.fixedDeltaTime * 3f);
			yield return new WaitForFixedUpdate();
		}
        transform.position = m_target.transform.position;
    }

    public void FlyToTarget()
	{
        Counter.Instance.AddPoint();

        transform.parent = null;
		if (gameObject.activeInHierarchy)
			StartCoroutine(FlyToTargetCo());
	}

	public void IsInStreak()
	{
		SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>();
		Color col = sprite.color;
		col.b = 125 / 255f;
		sprite.color = col;
	}

	public void RemovedFromStreak()
    {
        if(this == null)
        {
            return;
        }
        SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>();
        Color col = sprite.color;
        col.b = 255 / 255f;
        sprite.color = col;
    }
}
