using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Two branches that either split one lane or join two. Converging means the end is wider than the
/// start.
/// </summary>
[ExecuteInEditMode]
public class SplitTrackSection : TrackSection
{
    [SerializeField]
    private CurvySpline         m_leftSpline                = null;
    [SerializeField]
    private CurvySpline         m_rightSpline               = null;
    [SerializeField]
    private TrackTiles          m_leftTiles                 = null;
    [SerializeField]
    private TrackTiles          m_rightTiles                = null;
    [SerializeField]
    private GameObject          m_endPoint                  = null;
    [SerializeField]
    private bool                m_converging                = false;

    [SerializeField]
    private float m_trackSectionLength = 0;
    
    public CurvySpline      LeftSpline          { get { return m_leftSpline; } }
    public CurvySpline      RightSpline         { get { return m_rightSpline; } }
    public TrackTiles       LeftTiles           { get { return m_leftTiles; } }
    public TrackTiles       RightTiles          { get { return m_rightTiles; } }
    public GameObject       EndPoint            { get { return m_endPoint; } }
    public bool             Converging          { get { return m_converging; } }

    /// <summary>
    /// Raised from StartTraversal with true when the left branch is chosen.
    /// </summary>
    public delegate void SplineChosen(bool leftChosen);
    public event SplineChosen OnSplineChosen;


    private void Awake()
    {
        if (m_leftSpline != null)
        {
            // make sure splines are refreshed and don't refresh themselves automatically as a perforamance improvement. Necessarry because we initially use Curvy to generate them if they are null
            m_leftSpline.RefreshImmediately();
            m_leftSpline.enabled = false;
            m_leftSpline.AutoRefresh = false;
        }

        if (m_rightSpline != null)
        {
            m_rightSpline.RefreshImmediately();
            m_rightSpline.enabled = false;
            m_rightSpline.AutoRefresh = false;
        }

        if (m_leftTiles != null)
        {
            m_leftTiles.enabled = false;
        }

        if (m_rightTiles != null)
        {
            m_rightTiles.enabled = false;
        }
    }

    public void Setup(int startWidth, int endWidth, CurvySpline leftSpline, CurvySpline rightSpline, List<Locator> leftTiles, List<Locator> rightTiles, float trackSectionLength, string mirrorName)
    {
        m_startWidth = startWidth;
        m_endWidth = endWidth;
        // When the widths are equal, the section counts as splitting.
        m_converging = (m_startWidth < m_endWidth);
        m_leftSpline = leftSpline;
        m_rightSpline = rightSpline;
        // Each TrackTiles is added to the parent of its spline's object, not to this section.
        m_leftTiles = leftSpline.transform.parent.gameObject.AddComponent<TrackTiles>();
        m_leftTiles.Setup(leftTiles);
        m_rightTiles = rightSpline.transform.parent.gameObject.AddComponent<TrackTiles>();
        m_rightTiles.Setup(rightTiles);
        // The end point is placed from the branches' end positions at setup time. It is parented
        // to this section so it moves with later placement.
        m_endPoint = CreateEndPoint(m_leftSpline, m_rightSpline);
        m_trackSectionLength = trackSectionLength;
        m_mirrorName = mirrorName;
    }

    public void Initialise(GameObject tileTemplate, TileController tileController)
    {
        m_leftTiles.Initialise(tileTemplate, tileController);
        m_rightTiles.Initialise(tileTemplate, tileController);
    }

    public override List<CurvySpline> StartTraversal(CurvySpline preceedingSpline, float playerOffset)
    {
        Vector3 lastControlPoint = preceedingSpline.LastControlPoint().transform.position;

        // When splitting, the player's sideways offset moves the test point, so the branch on the
        // player's side is picked.
        if (false == m_converging)
        {
            lastControlPoint += preceedingSpline.LastControlPoint().transform.right * (playerOffset);
        }

        float leftDistance = (m_leftSpline.ControlPoints[0].transform.position - lastControlPoint).magnitude;
        float rightDistance = (m_rightSpline.ControlPoints[0].transform.position - lastControlPoint).magnitude;

        // On equal distances the right branch is picked.
        if (leftDistance < rightDistance)
        {
            if (OnSplineChosen != null)
            {
                OnSplineChosen(true);
            }

            List<CurvySpline> node = new List<CurvySpline>();
            node.Add(m_leftSpline);
            return node;
        }
        else
        {
            if (OnSplineChosen != null)
            {
                OnSplineChosen(false);
            }

            List<CurvySpline> node = new List<CurvySpline>();
            node.Add(m_rightSpline);
            return node;
        }
    }

    public override void Show(CurvySpline spline, float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed)
    {
        OrientateToTheEndOf(spline);
        Show(moveInTime, delay, tileMaterialMatch, speed);
    }

    public override void Show(Vector3 targetPosition, Quaternion targetRotation, float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed)
    {
        OrientateTo(targetPosition, targetRotation);
        Show(moveInTime, delay, tileMaterialMatch, speed);
    }

    public void Show(float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed)
    {
        // have to enable before we move in tiles (presumably so that it can deal with hiding them if neccesary?!??!)
        m_leftTiles.enabled = true;
        m_leftTiles.MoveTilesIn(moveInTime, delay, tileMaterialMatch, speed);

        m_rightTiles.enabled = true;
        m_rightTiles.MoveTilesIn(moveInTime, delay, tileMaterialMatch, speed);

        // have to enable splies here because we disable in hide, but need them enabled for traversal
        m_leftSpline.enabled = true;
        m_rightSpline.enabled = true;

        m_inUse = true;
    }

    public override void Hide()
    {
        m_leftTiles.ResetGame();

        // need to disable this, because TrackTiles only sets these as disabled in awake, and having their physical tiles so close together causes them to break the physics engine, also causes disturbing lag spikes in masses, adding new physical tiles on top of still exploding tiles
        m_leftTiles.enabled = false;

        m_rightTiles.ResetGame();

        // need to disable this, because TrackTiles only sets these as disabled in awake, and having their physical tiles so close together causes them to break the physics engine, also causes disturbing lag spikes in masses, adding new physical tiles on top of still exploding tiles
        m_rightTiles.enabled = false;

        m_leftSpline.enabled = false;
        m_rightSpline.enabled = false;

        m_inUse = false;
    }

	public override void OrientateToTheEndOf(CurvySpline otherTrackSpline)
	{
        OrientateTo(otherTrackSpline.Interpolate(1), otherTrackSpline.LastControlPoint().transform.rotation);
    }


	public override void OrientateTo(Vector3 targetPosition, Quaternion targetRotation)
	{
        if (m_converging)
        {
            OrientateConvergingTo(targetPosition, targetRotation, (Random.Range(0, 2) == 0));
        }
        else
        {
            transform.rotation = targetRotation;
            transform.position = targetPosition;
        }
    }

    public void OrientateConvergingTo(CurvySpline otherTrackSpline, bool attachLeftSpline)
    {
        OrientateConvergingTo(otherTrackSpline.Interpolate(1), otherTrackSpline.LastControlPoint().transform.rotation, attachLeftSpline);
    }

    public void OrientateConvergingTo(Vector3 targetPosition, Quaternion targetRotation, bool attachLeftSpline)
    {
        if (m_converging)
        {
            // init needed to correctly calculate offset and rotation based on the attached spline control point
            transform.position = Vector3.zero;
            transform.rotation = Quaternion.identity;

            CurvySpline attachedSpline = attachLeftSpline ? m_leftSpline : m_rightSpline;

            // second rotate to align Z's correctly
            transform.rotation = targetRotation;
            // The branch start's local angles are undone from the target rotation, in the order Z,
            // X, Y (the reverse of Euler's Y, X, Z). This makes that branch start line up with the target.
            Vector3 localRotation = attachedSpline.ControlPoints[0].transform.localRotation.eulerAngles;
            transform.Rotate(new Vector3(0, 0, -localRotation.z), Space.Self);
            transform.Rotate(new Vector3(-localRotation.x, 0, 0), Space.Self);

            // first rotate to align Y's correctly
            transform.Rotate(new Vector3(0, - localRotation.y, 0), Space.Self);

            // shift to the left spline start point since this is always placed on the required end point
            transform.position = (targetPosition - attachedSpline.ControlPoints[0].transform.position);
        }
        else
        {
            DEBUG.ERROR("SplitTackSection::OrientateConvergingTo - trying to orientate a non converging split sections");
        }
    }

    private GameObject CreateEndPoint(CurvySpline leftSpline, CurvySpline rightSpline)
    {
        GameObject endPoint = new GameObject("EndPoint");
        endPoint.transform.parent = transform;

        Transform leftEnd = leftSpline.LastControlPoint().transform;
        Transform rightEnd = rightSpline.LastControlPoint().transform;

        // The midpoint of the two branch ends. Its rotation is halfway between the ends'
        // rotations.
        Vector3 position = leftEnd.position + (rightEnd.position - leftEnd.position) / 2;
        endPoint.transform.position = position;
        endPoint.transform.rotation = Quaternion.Slerp(leftEnd.rotation, rightEnd.rotation, 0.5f);

        return endPoint;
    }

    public override void Explode(Transform centre, float propogationSpeed, float power)
    {
        // Both branches explode from the same centre with the same speed and power.
        m_leftTiles.Explode(centre, propogationSpeed, power);
        m_rightTiles.Explode(centre, propogationSpeed, power);
    }
}
