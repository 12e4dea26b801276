/*
 * Places a hill at x 30 plus offset and z -1, at yPos or, when yPos is 0, at a random y between
 * m_yMin and m_yMax.
 */
using UnityEngine;

public class Hill : ObstacleObject
{
    [SerializeField]
    internal float hillEffect = 1f;

    [SerializeField] float m_yMin = -8f;
    [SerializeField] float m_yMax = -5f;

    public override void Init(float yPos = 0f, float xOffset = 0f)
    {
        float newY = Random.Range(m_yMax, m_yMin);
        if (yPos != 0f)
            newY = yPos;

        transform.localPosition = new Vector3(30f + xOffset, newY, -1f);
    }
}
