using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Coordinator class that is responsible for the generation and provision
/// of Segments for the track.
/// </summary>
public class TrackController : MonoBehaviour
{
	public delegate void TrackSectionDelegate(TrackSection section);
	public static event TrackSectionDelegate OnTrackSectionTraversalComplete;
	public static event TrackSectionDelegate OnTrackSectionTraversalBegun;
	public delegate void TrackSectionSpawned(TrackSection section, TrackSectionSequence sequence, float trackSectionLength, SpeedController speed);
	public static event TrackSectionSpawned OnTrackSectionSpawned;
	/// <summary>
	/// The initial orientation that the track is built upon and at.
	/// </summary>
	public static readonly Vector3 INITIAL_ORIENTATION = new Vector3(0.0f, 25.0f, 0.0f);

	/// <summary>
	/// Reference to TrackSectionsData component to be added.
	/// </summary>
	private TrackSectionsData m_trackSectionsData;
	/// <summary>
	/// Reference to TrackSectionSequencesData component to be added.
	/// </summary>
	private TrackSectionSequencesData m_trackSectionSequencesData;
	/// <summary>
	/// Reference to TrackSectionPicker component.
	/// </summary>
	private TrackSectionPicker m_trackSectionPicker;
	/// <summary>
	/// Reference to TileController component.
	/// </summary>
	private TileController m_tileController;

	/// <summary>
	/// The section currently being traversed - may change due to a split.
	/// </summary>
	private List<TrackSection> m_currentSections = new List<TrackSection>();
	/// <summary>
	/// The spline currently being traversed - may change due to a split.
	/// </summary>
	private List<CurvySpline> m_splinesBeingTraversed = null;
	/// <summary>
	/// Reference to the spline that's currently being traversed.
	/// </summary>
	/// <returns>The spline currently being traversed.</returns>
	public CurvySpline CurrentSpline { get { return m_splinesBeingTraversed[0]; } }
	/// <summary>
	/// Reference to the colour data corresponding provided by the ColourController.
	/// </summary>
	private ColourController m_colourController;
	/// <summary>
	/// Reference to the shared material of the tile prefab that will be setup by the
	/// colour controller such that all sections of track can be coloured.
	/// </summary>
	private Material m_tileMaterial;
	/// <summary>
	/// The interpolation value of the player on the current track spline.
	/// </summary>
	private float m_currentInterpolation = 0.0f;
	/// <summary>
	/// The interpolation value of the player on the current track spline.
	/// </summary>
	/// <returns>The interpolation value of the player on the current track spline.</returns>
	public float CurrentInterpolation { get { return m_currentInterpolation; } }
	/// <summary>
	/// Number of splines that have been traversed in total.
	/// </summary>
	private int m_splinesTraversed = 0;
	/// <summary>
	/// The distance currently covered on the track spline.
	/// </summary>
	private float m_currentDistance;
	/// <summary>
	/// The total distance covered by the player since the begining of the track.
	/// </summary>
	/// <returns>The distance currently covered on the track spline.</returns>
	public float TotalDistance { get { return (m_splinesTraversed + m_currentInterpolation) * m_trackSectionPicker.TrackSectionLength; } }
	/// <summary>
	/// The offset from the middle of teh track spline that the player is on.
	/// </summary>
	private float m_currentPlayerOffset = 0.0f;
	/// <summary>
	/// Reference to the runtoff to the left and right of the spline.
	/// </summary>
	/// <returns>The runtoff to the left and right of the spline.</returns>
	public float CurrentPlayerOffset { get { return m_currentPlayerOffset; } }
	/// <summary>
	/// The maximum amount that the player can deviate from the left and right of the centre of the spline.
	/// </summary>
	private float m_currentPlayerMoveLimit;
	/// <summary>
	/// Reference to the current sections being traversed.
	/// </summary>
	/// <returns>The current sections being traversed.</returns>
	public List<TrackSection> CurrentSections { get { return m_currentSections; } }

	/// <summary>
	/// Initialises all fields and properties. This is called automatically as and when 
	/// needed - there's no need to explicitly call this.
	/// </summary>
	public void RegisterForLoad(LoadingController loadController, TileController tileController)
	{
		m_tileController = tileController;
		// The three callbacks are registered in this order so that sections data exists before
		// sequences data is built from it, and both exist before the picker is created in
		// CompleteLoad.
		loadController.RegisterLoadCallback(LoadTrackSectionsData);
		loadController.RegisterLoadCallback(LoadTrackSectionSequencesData);
		loadController.RegisterLoadCallback(CompleteLoad);
	}

	private void LoadTrackSectionsData()
	{
		// TrackSectionsData is added as a component here rather than found, so each load creates a
		// new instance on this object.
		m_trackSectionsData = this.gameObject.AddComponent<TrackSectionsData>();
		m_trackSectionsData.Initialise (m_tileController);
	}

	private void LoadTrackSectionSequencesData()
	{
		m_trackSectionSequencesData = this.gameObject.AddComponent<TrackSectionSequencesData>();
		m_trackSectionSequencesData.Initialise (m_trackSectionsData, m_tileController);
	}

	private void CompleteLoad()
	{
		m_trackSectionPicker = this.gameObject.AddComponent<TrackSectionPicker>();
		m_trackSectionPicker.Initialise (m_trackSectionsData, m_trackSectionSequencesData);
		// The shared material is taken so that tinting it in Update recolours every tile that uses
		// it at once.
		m_tileMaterial = m_trackSectionsData.Tile.GetComponent<Renderer>().sharedMaterial;
		m_colourController = GetComponent<ColourController>();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Resets the track and spawns the first sections at the specified position and orientation.
	/// </summary>
	/// <param name="initialPosition">Position of the start of the track.</param>
	/// <param name="initialOrientation">Orientation of the start of the track.</param>
	/// <param name="speed">The current player speed.</param>
	/// <param name="resetTime">Time over which the first sections move in.</param>
	/// <param name="levelTransitionController">Controller deciding when level transitions occur.</param>
	public void ResetGame(Vector3 initialPosition, Quaternion initialOrientation, SpeedController speed, float resetTime, ILevelTransitionController levelTransitionController)
	{
		// All traversal state is cleared before the picker resets, so nothing from the previous
		// run refers to sections the picker is about to reuse.
		m_currentSections.Clear();
		m_splinesBeingTraversed = null;
		m_currentPlayerOffset = 0.0f;
		m_currentInterpolation = 0.0f;
		m_splinesTraversed = 0;
		m_trackSectionPicker.Reset(speed, initialPosition, initialOrientation, levelTransitionController);

		// The first two sections each move in over half the reset time; the second is delayed by
		// that same half, so it arrives as the first finishes.
		SingleTrackSection currentSection = SpawnFirstSection(speed, resetTime / 2.0f, initialPosition, initialOrientation);
		m_currentSections.Add(currentSection);

		// Both widths are passed as full track width, so the opening sections are always full
		// width.
		SingleTrackSection nextSection = SpawnSection(TrackData.TrackWidthInTiles, TrackData.TrackWidthInTiles, currentSection.Spline, speed, resetTime / 2.0f, resetTime / 2.0f, false) as SingleTrackSection;
		m_currentSections.Add(nextSection);

		// We want the next to spawn early enough to cover the next track length.
		SingleTrackSection nextToNextSection = SpawnSection(TrackData.TrackWidthInTiles, TrackData.TrackWidthInTiles, nextSection.Spline, speed, speed.TimeToCoverDistance(m_trackSectionsData.TrackSectionLength), resetTime, true) as SingleTrackSection;
		m_currentSections.Add(nextToNextSection);
		// This call is not null checked, so at least one listener must be subscribed before
		// ResetGame runs or it throws.
		OnTrackSectionSpawned(nextToNextSection, m_trackSectionPicker.CurrentSequence, m_trackSectionsData.TrackSectionLength, speed);

		// The player may deviate by up to half a track section width from the centre of the track spline.
		m_currentPlayerMoveLimit = m_trackSectionsData.TrackSectionWidth / 2.0f;
	}

	/// <summary>
	/// Called when the game is over - indicates that the track and all items on the track
	/// can now explode.
	/// </summary>
	public void HandleGameOver(Transform centre, float propogationSpeed, float power)
	{
		m_trackSectionPicker.HandleGameOver(centre, propogationSpeed, power);
	}

	/// <summary>
	/// Updates the player.
	/// </summary>
	public void UpdatePlayer(SpeedController speed, float moveDelta)
	{
		// Progress is kept as a fraction of one section length, so 1.0 means one full section; for
		// example, speed 20 over a 0.02 s frame on a 40 long section adds 0.01.
		float distanceCoveredThisFrame = Time.deltaTime * speed.Current;
		float interpolationCoveredThisFrame = distanceCoveredThisFrame / m_trackSectionsData.TrackSectionLength;
		m_currentInterpolation += interpolationCoveredThisFrame;
		// The fraction is turned into distance on the current spline, because a spline's real
		// length may differ slightly from the nominal section length.
		m_currentDistance = m_splinesBeingTraversed[0].TFToDistance(m_currentInterpolation);
		
		m_currentPlayerOffset += moveDelta;
		// The player offset is clamped every frame, so a large moveDelta can never carry the
		// player past the current move limit.
		m_currentPlayerOffset = Mathf.Clamp (m_currentPlayerOffset, -m_currentPlayerMoveLimit, m_currentPlayerMoveLimit);

		// Only one spline change is handled per frame; any overshoot is kept by subtracting 1
		// rather than resetting to 0.
		if (m_currentDistance >= m_splinesBeingTraversed[0].Length)
		{
			m_currentInterpolation--;
			m_splinesTraversed++;
			// New sections move in over the time needed to cover one section at the target speed
			// rather than the current speed.
			HandleSplineTraversalComplete(speed, m_trackSectionsData.TrackSectionLength / speed.Target);
		}
	}

	private void Update()
	{
		// ColourController is only looked up in CompleteLoad, so Update does nothing until loading
		// has finished.
		if (m_colourController != null)
		{
			m_tileMaterial.SetColor ("_Tint", m_colourController.MainColour);
		}
	}

	private SingleTrackSection SpawnFirstSection(SpeedController speed, float moveInTime, Vector3 initialPosition, Quaternion initialOrientation)
	{
		SingleTrackSection nextSection = m_trackSectionPicker.Pick(speed) as SingleTrackSection;
		nextSection.Show(initialPosition, initialOrientation, moveInTime, 0.0f, false, speed);
		// Passing a null preceding spline and a zero offset marks this as the very start of the
		// track.
		m_splinesBeingTraversed = nextSection.StartTraversal (null, 0.0f);

		return nextSection;
	}
	
	/// <summary>
	/// Spawns the next section attached to the end of the specified spline.
	/// </summary>
	/// <param name="attachTo">Attach to.</param>
	private TrackSection SpawnSection(int startWidth, int endWidth, CurvySpline attachTo, SpeedController speed, float moveInTime, float delay, bool tileMaterialMatch)
	{
		TrackSection nextSection = m_trackSectionPicker.Pick(speed);
		nextSection.Show(attachTo, moveInTime, delay, tileMaterialMatch, speed);

		return nextSection;
	}

	private TrackSection SpawnSection(CurvySpline attachTo, SpeedController speed, float moveInTime, bool tileMaterialMatch)
	{
		TrackSection nextSection = m_trackSectionPicker.Pick(speed);
		nextSection.Show(attachTo, moveInTime, 0.0f, tileMaterialMatch, speed);

		return nextSection;
	}

	private TrackSection SpawnSection(Transform target, SpeedController speed, float moveInTime, bool tileMaterialMatch)
	{
		TrackSection nextSection = m_trackSectionPicker.Pick(speed);
		nextSection.Show (target.position, target.rotation, moveInTime, 0, tileMaterialMatch, speed);

		return nextSection;
	}

	/// <summary>
	/// excludeFromResults is accepted but never passed to the picker, so this behaves the same as
	/// the overload without it.
	/// </summary>
	private TrackSection SpawnSection(CurvySpline attachTo, System.Type excludeFromResults, SpeedController speed, float moveInTime, bool tileMaterialMatch)
	{
		TrackSection nextSection = m_trackSectionPicker.Pick(speed);
		nextSection.Show(attachTo, moveInTime, 0.0f, tileMaterialMatch, speed);
		
		return nextSection;
	}

	/// <summary>
	/// excludeFromResults is accepted but never used here either.
	/// </summary>
	private TrackSection SpawnSection(Transform target, System.Type excludeFromResults, SpeedController speed, float moveInTime, bool tileMaterialMatch)
	{
		TrackSection nextSection = m_trackSectionPicker.Pick(speed);
		nextSection.Show (target.position, target.rotation, moveInTime, 0, tileMaterialMatch, speed);

		return nextSection;
	}

	/// <summary>
	/// Handles the spline traversal complete - will deal stage transitions involved - this will
	/// attempt to spawn a new section.
	/// </summary>
	/// <param name="speed">The current player speed.</param>
	private void HandleSplineTraversalComplete(SpeedController speed, float moveInTime)
	{
		// The end point and right vector of the finished spline are read before any new traversal
		// starts, because the offset adjustment below needs them.
		CurvySpline finishedTraversingSpline = m_splinesBeingTraversed[0];
		m_splinesBeingTraversed.Remove(finishedTraversingSpline);
		Vector3 oldSplineEndPos = finishedTraversingSpline.LastControlPoint().transform.position;
		Vector3 oldSplineEndRight = finishedTraversingSpline.LastControlPoint().transform.right;

		// A split section can hold more than one spline; the section only ends once all of its
		// splines have been removed.
		if (m_splinesBeingTraversed.Count == 0)
		{
			TrackSection finishedTraversingSection = m_currentSections[0];
			m_currentSections.Remove(finishedTraversingSection);

			if (OnTrackSectionTraversalComplete != null)
			{
				// Listeners are told the old section is done before the next one starts, so a
				// sequence can stop on its final section before another begins.
				OnTrackSectionTraversalComplete (finishedTraversingSection);
			}

			TrackSection nowTraversingSection = m_currentSections[0];
			// The finished spline and player offset are passed on so the new section can choose
			// which of its splines the player continues onto.
			m_splinesBeingTraversed = nowTraversingSection.StartTraversal(finishedTraversingSpline, m_currentPlayerOffset);

			if (OnTrackSectionTraversalBegun != null)
			{
				OnTrackSectionTraversalBegun (nowTraversingSection);
			}
			
			// The finished section is hidden only after both events have fired, so listeners can
			// still inspect it.
			finishedTraversingSection.Hide();
		}
		
		TrySpawnNewSection(speed, moveInTime);
		// The new spline's start is read after TrySpawnNewSection, so m_splinesBeingTraversed must
		// already hold the new spline at that point.
		RefreshPlayerOffsetOnSplineTraversalComplete (oldSplineEndPos, oldSplineEndRight, m_splinesBeingTraversed[0].ControlPoints[0].transform.position);
	}

	private void RefreshPlayerOffsetOnSplineTraversalComplete(Vector3 oldSplineEndPos, Vector3 oldSplineEndRight, Vector3 newSplineStartPos)
	{
		// Restrict the player to a quarter of the track's width either side of the centre.
		m_currentPlayerMoveLimit = m_trackSectionsData.TrackSectionWidth / 4.0f;
		// The limit starts at a quarter width and is only widened for sections that are full width
		// at both ends, such as 8 tiles at start and end.
		if (m_currentSections[0].StartWidth == TrackData.TrackWidthInTiles && m_currentSections[0].EndWidth == TrackData.TrackWidthInTiles)
		{
			// A full width section allows movement across half the track's width either side.
			m_currentPlayerMoveLimit = m_trackSectionsData.TrackSectionWidth / 2.0f;
		}

		// Offset the player even more according to whether the guarenteeing distance between spline points
		// is maintained or not.
		Vector3 distanceBetweenSplinePositions = newSplineStartPos - oldSplineEndPos;
		// The gap between where the old spline ended and the new one begins is snapped to 0, a
		// quarter or a half of the section width.
		float absoluteReductionBasedOnSplineDistance = (distanceBetweenSplinePositions).magnitude;

		// For example, with a width of 8, a gap under 1 counts as none, a gap under 3 becomes 2,
		// and anything larger becomes 4.
		if (absoluteReductionBasedOnSplineDistance < m_trackSectionsData.TrackSectionWidth / 8.0f)
		{
			absoluteReductionBasedOnSplineDistance = 0.0f;
		}
		else if (absoluteReductionBasedOnSplineDistance < m_trackSectionsData.TrackSectionWidth * 3.0f / 8.0f)
		{
			absoluteReductionBasedOnSplineDistance = m_trackSectionsData.TrackSectionWidth / 4.0f;
		}
		else
		{
			absoluteReductionBasedOnSplineDistance = m_trackSectionsData.TrackSectionWidth / 2.0f;
		}

		if (absoluteReductionBasedOnSplineDistance != 0.0f)
		{
			// A gap lying to the right of the old spline's end moves the offset left, so the
			// player stays at the same point in world space.
			bool reductionShouldBeNegative = Vector3.Dot (distanceBetweenSplinePositions, oldSplineEndRight) > 0;
			m_currentPlayerOffset = reductionShouldBeNegative ? (m_currentPlayerOffset - absoluteReductionBasedOnSplineDistance) : (m_currentPlayerOffset + absoluteReductionBasedOnSplineDistance);
		}
	}

	/// <summary>
	/// Spawns a new section at the end of the track, taking into account whether the
	/// current section is an aggregate section that is converging or splitting.
	/// </summary>
	/// <param name="speed">The current player speed.</param>
	/// <param name="moveInTime">Time taken for the new section to move in.</param>
	private void TrySpawnNewSection(SpeedController speed, float moveInTime)
	{
		TrackSection nextSection = null;

		// With only one section left in the list, it must be an aggregate section; the cast result
		// is then used without a null check.
		if (m_currentSections.Count == 1)
		{
			AggregateTrackSection section = m_currentSections[0] as AggregateTrackSection;
			if (section.Converging)
			{
				nextSection = SpawnSection(section.EndPoint.transform, typeof(SplitTrackSection), speed, moveInTime, true);
			}
			else
			{
				// When not converging, the new section attaches to the second spline being
				// traversed, so at least two must be present here.
				nextSection = SpawnSection(m_splinesBeingTraversed[1], typeof(SplitTrackSection), speed, moveInTime, true);
			}
		}
		else
		{
			SingleTrackSection section = m_currentSections[1] as SingleTrackSection;

			// If the following section is not a SingleTrackSection, nothing is spawned on this
			// step.
			if (section != null)
			{
				nextSection = SpawnSection(section.Spline, speed, moveInTime, true);
			}
		}

		// In the event of a game over, we will not continue to spawn sections.
		if (nextSection != null)
		{
			m_currentSections.Add (nextSection);
			if (OnTrackSectionSpawned != null)
			{
				OnTrackSectionSpawned (nextSection, m_trackSectionPicker.CurrentSequence, m_trackSectionsData.TrackSectionLength, speed);
			}
		}
	}

	/// <summary>
	/// Reference to the current track section sequence.
	/// </summary>
	/// <returns>The current track section sequence.</returns>
	public TrackSectionSequence CurrentSequence { get { return m_trackSectionPicker.CurrentSequence; } }

	/// <summary>
	/// Reference to the list of preceeding track section sequences that are still running.
	/// </summary>
	/// <returns>The list of preceeding track section sequences that are still running.</returns>
	public List<TrackSectionSequence> PreviousStillActiveSequences { get { return m_trackSectionPicker.PreviousStillActiveSequences; } }

	public TrackSectionPicker TrackSectionPicker { get { return m_trackSectionPicker;  } }

	/// <summary>
	/// This reads index 0 as a SingleTrackSection, so it should only be read after ResetGame while
	/// the first section is still single.
	/// </summary>
	public bool ResetComplete {  get { return !(m_currentSections[0] as SingleTrackSection).Tiles.MovingIn; } }
}
