/*
 * Places, moves and removes obstacles, and subclasses override Init to set their own spawn
 * position. Init puts an obstacle at x 13 plus offset with a given or random y and random drift
 * targets. MoveObstacle shifts it by deltaX on each call and can ease its y toward a target. Die
 * takes it out of play only on the first call.
 */
using UnityEngine;
using System;

public class ObstacleObject : MonoBehaviour
{
    /// <summary>
    /// m_yMove is the y that MoveObstacle applies. m_yMoveTarget is the point it eases toward, and
    /// m_yMoveNewTarget is a farther goal that draws the target along.
    /// </summary>
    float m_yMove;
    protected float m_yMoveTarget;
    float m_yMoveNewTarget;
    public ObstacleLayer m_layer;

    bool m_dead = false;

    public virtual void Die()
    {
        if (m_dead)
            return;
        m_dead = true;

        DestroyDelayed();
    }
    public virtual float GetMinY() { return GameConstants.ObstaclesMinY; }
    public virtual float GetMaxY() { return GameConstants.ObstaclesMaxY; }

    public virtual void Init(float yPos = 0, float xOffset = 0f)
    {
        float newY = UnityEngine.Random.Range(GameConstants.ObstaclesMinY, GameConstants.ObstaclesMaxY);
        // A yPos of 0 counts as no value given, so Init cannot place an obstacle at exactly y = 0.
        if (yPos != 0f)
            newY = yPos;

        transform.localPosition = new Vector3(13f + xOffset, newY, -3f);
        m_yMove = newY;
        m_yMoveTarget = UnityEngine.Random.Range(GameConstants.ObstaclesMinY, GameConstants.ObstaclesMaxY);
        m_yMoveNewTarget = UnityEngine.Random.Range(GameConstants.ObstaclesMinY, GameConstants.ObstaclesMaxY);
    }

    public virtual void InitLine(float x, float y)
    {
        transform.localPosition = new Vector3(x, y, -5.5f);
        m_yMoveTarget = 0f;
    }

    public void DestroyDelayed()
    {
        if (gameObject != null)
        {
            gameObject.SetActive(false);
            // Deactivating the object and moving it far to the left takes it out of play at once;
            // the destroy itself waits 0.5 s.
            transform.position = new Vector3(-8000, 0, 0);
            GameObject.Destroy(gameObject, 0.5f);
        }
    }

    public virtual void MoveObstacle(float deltaX, bool moveY, float yValue = 0)
    {
        if (transform == null)
            return;

        if (moveY == true)
        {
            transform.position = new Vector3(transform.position.x + deltaX, m_yMove, transform.position.z);
            // The target is recomputed on each call as 2% of the way from the current y to the new
            // target, so it stays close to the obstacle's y.
            m_yMoveTarget = Mathf.Lerp(m_yMove, m_yMoveNewTarget, 0.02f);

            if (Flyer.Instance.Endless)
                if (UnityEngine.Random.Range(0, 20) == 0 || Mathf.Abs(m_yMoveTarget - m_yMoveNewTarget) < 0.1f)
                    m_yMoveNewTarget = UnityEngine.Random.Range(+8f, -8);

            // When the obstacle is above GetMaxY with a positive target, or below GetMinY with a
            // negative one, a fresh random target from -7.5 to 7.5 is drawn.
            if ((transform.position.y > GetMaxY() && m_yMoveTarget > 0f) || (transform.position.y < GetMinY() && m_yMoveTarget < 0f))
                m_yMoveTarget = UnityEngine.Random.Range(-7.5f, 7.5f);

            // Endless mode doubles the easing. With no yValue, y closes 6% of the gap to the
            // target per call (12% in endless mode); with a yValue, it closes 0.3% (0.6%).
            float endlessLerp = Flyer.Instance.Endless ? 2f : 1f;
            if (yValue == 0)
                m_yMove = Mathf.Lerp(m_yMove, m_yMoveTarget, 0.06f * endlessLerp);
            else
                m_yMove = Mathf.Lerp(m_yMove, yValue, 0.003f * endlessLerp);
        }
        else
            transform.position += new Vector3(deltaX, 0, 0);
    }
}
