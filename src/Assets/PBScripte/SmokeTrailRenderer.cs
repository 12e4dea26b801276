/*
 * Draws a rising smoke trail with a LineRenderer whose first point follows this transform every
 * frame. Every updateSpeed seconds, all stored points and their directions shift one slot toward
 * the tail, and slot 0 gets a new direction from getSmokeVec. Between shifts, each trailing point
 * moves along its own stored direction. The line grows by one point per shift until it reaches
 * numberOfPoints. After that, the material's texture offset scrolls during each interval.
 */
using UnityEngine;

public class SmokeTrailRenderer : MonoBehaviour
{

    [SerializeField]
    private int numberOfPoints = 10;
    [SerializeField]
    private float updateSpeed = 0.25f;
    [SerializeField]
    private float riseSpeed = 0.25f;
    [SerializeField]
    private float spread = 0.2f;
    [SerializeField]
    private float sinusFrequenz = 2;
    /// <summary>
    /// Starts at two, a head plus one trailing point, and grows once per shift up to
    /// numberOfPoints.
    /// </summary>
    private int currentNumberOfPoints = 2;

    private LineRenderer line;
    private Transform tr;
    private Vector3[] positions;
    private Vector3[] directions;
    private int i;
    private float timeSinceUpdate;
    private Material lineMaterial;
    private float lineSegment;
    private bool allPointsAdded;

    Vector3 m_smokeVec = new Vector3(0, 0, 0);

    private float frequenzMulti;
    private float phase;

    // Use this for initialization
    void Start()
    {
        phase = Random.Range(-2f, 2f);
        tr = transform;
        line = GetComponent<LineRenderer>();
        lineMaterial = line.material;
        // Texture offset step for one shift interval, equal to one point's share of the line; for
        // example, 10 points give 0.1.
        lineSegment = 1f / numberOfPoints;
        positions = new Vector3[numberOfPoints];
        directions = new Vector3[numberOfPoints];
        line.positionCount = currentNumberOfPoints;
        for (i = 0; i < currentNumberOfPoints; i++)
        {
            directions[i] = getSmokeVec();
            positions[i] = tr.position;
            line.SetPosition(i, positions[i]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        timeSinceUpdate += Time.deltaTime;
        if (timeSinceUpdate > updateSpeed)
        {
            // Subtracting instead of zeroing keeps the overshoot, so shifts stay on an updateSpeed
            // cadence even when frame times vary.
            timeSinceUpdate -= updateSpeed;
            if (!allPointsAdded)
            {
                currentNumberOfPoints++;
                line.positionCount = currentNumberOfPoints;
                directions[0] = getSmokeVec();
                positions[0] = tr.position;
                line.SetPosition(0, positions[0]);
            }
            if (!allPointsAdded && currentNumberOfPoints == numberOfPoints)
            {
                allPointsAdded = true;
            }
            // Moves every point and direction one slot toward the tail and overwrites the oldest
            // slot; slot 0 then gets a fresh direction below.
            for (i = currentNumberOfPoints - 1; i > 0; i--)
            {

                positions[i] = positions[i - 1];

                directions[i] = directions[i - 1];
            }
            directions[0] = getSmokeVec();
        }

        for (i = 1; i < currentNumberOfPoints; i++)
        {

            // A point keeps the direction it received at the head, scaled by frame time, so points
            // that were emitted earlier have drifted farther.
            positions[i] += directions[i] * Time.deltaTime;
            line.SetPosition(i, positions[i]);
        }
        positions[0] = tr.position;
        line.SetPosition(0, tr.position);
        if (allPointsAdded)
        {
            // Within each interval the offset rises linearly from 0 to lineSegment, then falls
            // back near 0 after the next shift.
            lineMaterial.mainTextureOffset = new Vector2(lineSegment * (timeSinceUpdate / updateSpeed),
                lineMaterial.mainTextureOffset.y);
        }
    }

    Vector3 getSmokeVec()
    {
        float sinus = 0;

        // As the sine goes from -1 to 1, frequenzMulti swings between 5.5 and 6.5, which varies
        // the wobble speed used below.
        frequenzMulti = (1 + Mathf.Sin((phase + Time.time) * sinusFrequenz)) / 2 + 5.5f;

        sinus = Mathf.Sin(phase + Time.time * sinusFrequenz * frequenzMulti/4);

        Vector3 randVec;
        randVec.x = Random.Range(-1f, 1f);
        randVec.y = Random.Range(-.1f, .1f) + 0.3f * sinus;
        randVec.z = Random.Range(-1f, 1f);
        // Normalising bounds the random part before x and z are shrunk to 0.1 and y is stretched
        // by 2.3; a bias proportional to riseSpeed then pushes the direction along +x and +y.
        randVec.Normalize();
        randVec.x *= .1f;
        randVec.y *= 2.3f;
        randVec.z *= .1f;
        randVec.x += 0.65f * riseSpeed;
        randVec.y += riseSpeed * 0.35f;   //interesting effect
        randVec *= spread;

        // Only 1.5% of each sample is blended in, starting from zero, so successive directions
        // change slowly and the first few are close to zero.
        m_smokeVec = Vector3.Lerp(m_smokeVec, randVec, 0.015f);

        return m_smokeVec;
    }

}
