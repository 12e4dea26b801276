/*
 * A paper plane that spawns at a random y from -2 to 8 and ignores the movement passed to
 * MoveObstacle. It destroys itself once its PaperPlaneFly animation stops playing, and the clip's
 * speed follows WitchController.Instance.SpeedFactor every frame.
 */
using System.Collections;
using UnityEngine;

public class PaperPlaneObject : ObstacleObject
{
    Animation anim;
    public override void Init(float yPos = 0, float xOffset = 0f)
    {
        float newY = Random.Range(-2f, 8f);
        transform.localPosition = new Vector3(15f + xOffset, newY, -1f);
        anim = GetComponentInChildren<Animation>();
        anim.Play("PaperPlaneFly");
        StartCoroutine(DestroyPlane());
    }
    public override void MoveObstacle(float deltaX, bool moveY, float yValue = 0)
    {
        base.MoveObstacle(0, false, 0f);
    }

    IEnumerator DestroyPlane()
    {
        while (anim.IsPlaying("PaperPlaneFly"))
        {
            anim["PaperPlaneFly"].speed = WitchController.Instance.SpeedFactor;
            yield return null;
        }
        if (gameObject != null)
            GameObject.Destroy(gameObject);
    }
}
