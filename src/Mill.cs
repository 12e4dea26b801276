/*
 * Places a mill at x 15 plus offset and z 2, at yPos or, when yPos is 0, at a random y between
 * -3.3 and -2.7.
 */
using UnityEngine;

public class Mill : ObstacleObject
{
    public override void Init(float yPos = 0f, float xOffset = 0f)
    {
        float newY = Random.Range(-2.7f, -3.3f);
        if (yPos != 0f)
            newY = yPos;

        transform.localPosition = new Vector3(15f + xOffset, newY, +2f);
    }
}
