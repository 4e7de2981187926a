using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base class for all track sections.
/// </summary>
public abstract class TrackSection : MonoBehaviour
{
	/// <summary>
	/// The four kinds of section: full width, half width, splitting and converging.
	/// </summary>
	public enum TYPE { FULL, HALF, SPLIT, CONVERGE, NUM_TYPES }
	/// <summary>
	/// These values should be set to the widths of the section in the
	/// Unity Editor.
	/// </summary>
	[SerializeField]
	protected int m_startWidth;
	/// <summary>
	/// These values should be set to the widths of the section in the
	/// Unity Editor.
	/// </summary>
	[SerializeField]
	protected int m_endWidth;
	/// <summary>
	/// Name of the mirrored track section.
	/// </summary>
	[SerializeField]
	protected string m_mirrorName = string.Empty;
	/// <summary>
	/// Indicates whether or not this is in use.
	/// </summary>
	protected bool m_inUse;

	/// <summary>
	/// TrackController treats a section as full width only when both of these equal
	/// TrackData.TrackWidthInTiles.
	/// </summary>
	public virtual int StartWidth { get { return m_startWidth;  } }
	public virtual int EndWidth { get { return m_endWidth; } }
	public string MirrorName {  get { return m_mirrorName; } }
	public bool InUse { get { return m_inUse; } set { m_inUse = value; } }

	/// <summary>
	/// When the player starts traversal on this section. This will spline traverse across
	/// the entire section, and should return a list of all the splines that are being
	/// traversed along with the player.
	/// </summary>
	/// <returns>The traversal.</returns>
	public abstract List<CurvySpline> StartTraversal (CurvySpline preceedingSpline, float playerOffset);
	/// <summary>
	/// Show the specified spline with a jump in animation moving towards the specified
	/// position and orientation.
	/// </summary>
	/// <param name="spline">Spline.</param>
	/// <param name="position">Position.</param>
	/// <param name="orientation">Orientation.</param>
	public abstract void Show (CurvySpline spline, float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed);
	/// <summary>
	/// Used when a section must be placed at a given transform instead of at the end of a spline,
	/// for example after a converging aggregate section.
	/// </summary>
	public abstract void Show(Vector3 targetPosition, Quaternion targetRotation, float moveInTime, float delay, bool tileMaterialMatch, SpeedController speed);
	/// <summary>
	/// Called by TrackController only after the player has fully left the section.
	/// </summary>
	public abstract void Hide();
	/// <summary>
	/// This will move the track section to the location of the end of the specified spline, and
	/// will be oriented to go in the same direction as that spline.
	/// </summary>
	public abstract void OrientateToTheEndOf(CurvySpline otherTrackSpline); 
	/// <summary>
	/// This will move the track section to the specified position and orientation, controlling the
	/// travel animation in the proces.
	/// </summary>
	public abstract void OrientateTo (Vector3 targetPosition, Quaternion targetRotation);
	/// <summary>
	/// Called when the game is over - indicates that the track should now explode and 
	/// everything contained within it.
	/// </summary>
	public abstract void Explode (Transform centre, float propogationSpeed, float power);
}
