/*
 * Places a stalagmite at x 15 plus offset and z -1, at yPos or, when yPos is 0, at a random y
 * between m_yMin and m_yMax (-5 and -3 by default).
 */
using UnityEngine;

public class Stalagmite : ObstacleObject
{
    [SerializeField]
    float m_yMin = -5f;
    [SerializeField]
    float m_yMax = -3f;

    public override void Init(float yPos = 0f, float xOffset = 0f)
    {
        float newY = Random.Range(m_yMax, m_yMin);
        if (yPos != 0f)
            newY = yPos;

        transform.localPosition = new Vector3(15f + xOffset, newY, -1f);
    }
}
