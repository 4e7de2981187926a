using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SingleTrackSection : TrackSection
{
    [SerializeField]
    private CurvySpline                 m_spline                = null;
    [SerializeField]
    private TrackTiles                  m_trackTiles            = null;

    [SerializeField]
    private float                       m_trackSectionLength    = 0f;

    [SerializeField]
    private bool m_isGapSection = false;

    public CurvySpline Spline { get { return m_spline; } }
    public TrackTiles Tiles { get { return m_trackTiles; } }
    public bool IsGapSection() { return m_isGapSection; }

    private void Awake()
    {
        if (m_spline != null)
        {
            // make sure spline is refreshed and doesn't refresh itself automatically as a perforamance improvement. Necessarry because we initially use Curvy to generate it if it is null
            m_spline.RefreshImmediately();
            m_spline.enabled = false;
            m_spline.AutoRefresh = false;
        }

        if (m_trackTiles != null) 
        {
            m_trackTiles.enabled = false;
        }
    }

    public void Setup(int width, CurvySpline spline, List<Locator> tileLocators, float trackSectionLength, string mirrorName, bool isGapSection)
    {
        // A single lane keeps the same width from start to end.
        m_startWidth = width;
        m_endWidth = width;
        m_spline = spline;
        m_isGapSection = isGapSection;
        m_trackTiles = gameObject.AddComponent<TrackTiles>();
        m_trackTiles.Setup(tileLocators);
        m_trackSectionLength = trackSectionLength;
        m_mirrorName = mirrorName;
    }

    public void Initialise(GameObject tileTemplate, TileController tileController)
    {
        m_trackTiles.Initialise(tileTemplate, tileController);
    }

    public override List<CurvySpline> StartTraversal(CurvySpline preceedingSpline, float playerOffset)
    {
        List<CurvySpline> node = new List<CurvySpline>();
        node.Add(m_spline);
        return node;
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
        // have to enable before move in tiles (not sure why since it should just accept number for the coroutine!)
        m_trackTiles.enabled = true;
        m_trackTiles.MoveTilesIn(moveInTime, delay, tileMaterialMatch, speed);

        // have to enable the spline since this needs to be enabled in traversal!
        m_spline.enabled = true;

        m_inUse = true;
    }

    public override void Hide()
    {
        m_spline.enabled = false;
        m_trackTiles.ResetGame();

        // need to disable this, because TrackTiles only sets these as disabled in awake, and having their physical tiles so close together causes them to break the physics engine, also causes disturbing lag spikes in masses, adding new physical tiles on top of still exploding tiles
        m_trackTiles.enabled = false;

        m_inUse = false;
    }

	/// <summary>
	/// Places the start of this section at the spline's end point, Interpolate(1), using its last
	/// control point's rotation.
	/// </summary>
	public override void OrientateToTheEndOf(CurvySpline otherTrackSpline)
    {
        transform.rotation = otherTrackSpline.LastControlPoint().transform.rotation;
        transform.position = otherTrackSpline.Interpolate(1);
    }


	public override void OrientateTo(Vector3 targetPosition, Quaternion targetRotation)
    {
		transform.rotation = targetRotation;
		transform.position = targetPosition;
    }

    public override void Explode(Transform centre, float propogationSpeed, float power)
    {
        m_trackTiles.Explode(centre, propogationSpeed, power);
    }
}
