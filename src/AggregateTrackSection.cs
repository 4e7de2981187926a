/*
 * Groups a SplitTrackSection with two SingleTrackSections joined to its branches, and moves,
 * shows, hides and explodes the three as one track section. Initialise must run first: it copies
 * the root's widths and stores the two sections with left at index 0 and right at index 1.
 * Placement depends on whether the root converges. A converging root is fitted behind one side
 * section, while a diverging root leads and the side sections follow its branch ends. Traversal
 * returns the two splines the player crosses, in order.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class AggregateTrackSection : TrackSection
{
    private SplitTrackSection   m_rootSection               = null;
    private float               m_trackSectionLength        = 0f;

	/// <summary>
	/// Index 0 holds the left section and index 1 the right section given to Initialise; an
	/// argument that is not a SingleTrackSection is stored as null by the as cast.
	/// </summary>
	private SingleTrackSection[] m_otherSections = new SingleTrackSection[] { null, null };
    
    /// <summary>
    /// Only used when converging, where it picks which side section is placed at the target and
    /// which root branch that section attaches to.
    /// </summary>
    private bool m_playerIsOnLeftSpline = true;

    public override int StartWidth { get { return m_startWidth; } }
    public override int EndWidth { get { return m_endWidth; } }
    public bool Converging { get { return m_rootSection.Converging; } }
    public GameObject EndPoint { get { return m_rootSection.EndPoint; } }
    public SplitTrackSection RootSection { get { return m_rootSection; } }
    public SingleTrackSection[] OtherSections { get { return m_otherSections; } }
    

    public void Initialise(SplitTrackSection rootSection, TrackSectionsData sectionsData, float trackSectionLength, TrackSection leftSection, TrackSection rightSection, bool playerIsOnLeft = true)
    {
        m_rootSection = rootSection;
        m_startWidth = m_rootSection.StartWidth;
        m_endWidth = m_rootSection.EndWidth;
        m_otherSections[0] = leftSection as SingleTrackSection;
        m_otherSections[1] = rightSection as SingleTrackSection;
        m_trackSectionLength = trackSectionLength;
        m_playerIsOnLeftSpline = playerIsOnLeft;
    }


    public override List<CurvySpline> StartTraversal(CurvySpline preceedingSpline, float playerOffset)
    {
        List<CurvySpline> splines = new List<CurvySpline>();
        // When converging, the player arrives on the side section that starts nearest the
        // preceding spline's end, and the root then picks its branch from that spline with no
        // offset. When diverging, the root picks its branch using playerOffset, then the side
        // section starting nearest that branch's end follows.
        if (m_rootSection.Converging)
		{
            Vector3 lastControlPoint = preceedingSpline.LastControlPoint().transform.position;

            splines.Add(CalculateSplineThatStartsClosestTo(lastControlPoint, m_otherSections[0].Spline, m_otherSections[1].Spline));
            splines.Add(m_rootSection.StartTraversal(splines[0], 0f)[0]);
        }
		else
		{
            splines.Add(m_rootSection.StartTraversal(preceedingSpline, playerOffset)[0]);

            Vector3 lastControlPoint = splines[0].LastControlPoint().transform.position;

            splines.Add(CalculateSplineThatStartsClosestTo(lastControlPoint, m_otherSections[0].Spline, m_otherSections[1].Spline));
        }

        return splines;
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

    private void Show(float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed)
    {
        if (m_rootSection.Converging)
		{
			// The root's delay here is moveInTime rather than the given delay, while both side
			// sections use the given delay.
			m_rootSection.Show(moveInTime, moveInTime, tileMaterialMatch, speed);
            m_otherSections[0].Show(moveInTime, delay, tileMaterialMatch, speed);
            m_otherSections[1].Show(moveInTime, delay, tileMaterialMatch, speed);
        }
		else
		{
			// The root starts at once and the side sections wait moveInTime + delay; with
			// moveInTime 0.5 and delay 0.2 they start at 0.7.
			m_rootSection.Show(moveInTime, 0f, tileMaterialMatch, speed);
			m_otherSections[0].Show(moveInTime, moveInTime + delay, tileMaterialMatch, speed);
			m_otherSections[1].Show(moveInTime, moveInTime + delay, tileMaterialMatch, speed);
        }
        m_inUse = true;
    }


    public override void Hide()
    {
        m_inUse = false;
        m_rootSection.Hide();
        m_otherSections[0].Hide();
        m_otherSections[1].Hide();
        // The members are only hidden, but this grouping object is destroyed, so an aggregate is
        // shown once and not reused.
        Destroy(gameObject);
    }

    public override void OrientateToTheEndOf(CurvySpline otherTrackSpline)
    {
        OrientateTo(otherTrackSpline.Interpolate(1), otherTrackSpline.LastControlPoint().transform.rotation);
    }


    public override void OrientateTo(Vector3 targetPosition, Quaternion targetRotation)
    {
        if (m_rootSection.Converging)
		{
            // The side section on the player's side goes to the target, then the root is turned
            // and shifted so the matching branch start meets that section's end.
            SingleTrackSection otherSection = m_otherSections[0];
            SingleTrackSection followingSection = m_otherSections[1];

            if (!m_playerIsOnLeftSpline)
			{
                otherSection = m_otherSections[1];
                followingSection = m_otherSections[0];
            }

            otherSection.OrientateTo(targetPosition, targetRotation);
            m_rootSection.OrientateConvergingTo(otherSection.Spline, m_playerIsOnLeftSpline);

            // This is the branch not joined to the placed section; its first control point is
            // where the second side section is set.
            GameObject otherTrack = GetFreeSplitSpline(m_rootSection, otherSection).ControlPoints[0].gameObject;

            followingSection.OrientateTo(otherTrack.transform.position, otherTrack.transform.rotation);
            // Reverses that section's heading about its own Y axis while keeping it at the branch
            // start.
            followingSection.transform.Rotate(new Vector3(0f, 180f, 0f), Space.Self);
        }
		else
		{
            m_rootSection.OrientateTo(targetPosition, targetRotation);
            // When diverging, each side section is placed at the end of the root branch on its own
            // side.
            m_otherSections[0].OrientateToTheEndOf(m_rootSection.LeftSpline);
            m_otherSections[1].OrientateToTheEndOf(m_rootSection.RightSpline);
        }
    }

    private CurvySpline GetFreeSplitSpline(SplitTrackSection splitSection, SingleTrackSection alreadyJoinedSection)
    {
        Vector3 goodControlPoint = alreadyJoinedSection.Spline.LastControlPoint().transform.position;

        CurvySpline attached = CalculateSplineThatStartsClosestTo(goodControlPoint, splitSection.LeftSpline, splitSection.RightSpline);
        // If the joined section's end is nearest the right branch start, the left branch is
        // returned; otherwise the right branch is returned.
        return (attached == splitSection.RightSpline) ? splitSection.LeftSpline : splitSection.RightSpline;
    }


    private CurvySpline CalculateSplineThatStartsClosestTo(Vector3 position, CurvySpline candidate0, CurvySpline candidate1)
    {
        // Ties go to candidate1 because the comparison is strict; distances 2 and 2 return
        // candidate1, while 0.5 and 8 return candidate0.
        if ((candidate0.ControlPoints[0].transform.position - position).magnitude < (candidate1.ControlPoints[0].transform.position - position).magnitude)
        {
            return candidate0;
        }
        else
        {
            return candidate1;
        }
    }


    public override void Explode(Transform centre, float propogationSpeed, float power)
    {
        m_rootSection.Explode(centre, propogationSpeed, power);
        m_otherSections[0].Explode(centre, propogationSpeed, power);
        m_otherSections[1].Explode(centre, propogationSpeed, power);
    }
}
