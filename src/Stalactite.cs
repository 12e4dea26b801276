/*
 * Places a stalactite at x 15 plus offset and z -1, at yPos or, when yPos is 0, at a random y from
 * 4.3 to 7.
 */
using UnityEngine;

public class Stalactite : ObstacleObject
{
    public override void Init(float yPos = 0f, float xOffset = 0f)
    {
        float newY = Random.Range(2.3f + 2f, 5f + 2f);
        if (yPos != 0f)
            newY = yPos;

        transform.localPosition = new Vector3(15f + xOffset, newY, -1f);
    }
}
