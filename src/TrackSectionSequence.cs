using UnityEngine;
using System.Collections.Generic;

public class TrackSectionSequence : MonoBehaviour
{
	public delegate void SequenceDelegate (TrackSectionSequence sequence);
	/// <summary>
	/// These are plain public delegate fields rather than events, so any code can assign to them
	/// and replace existing listeners.
	/// </summary>
	public static SequenceDelegate OnSequenceTraversalStarted;
	public static SequenceDelegate OnSequenceBegin;
	public const float NO_GAP = -1.0f;

	/// <summary>
	/// The entries for the order of the sections.
	/// </summary>
	[SerializeField]
	private List<TrackSectionSequenceEntry> m_entries;
	/// <summary>
	/// List of ornaments that will be built upon the track pieces of this sequence.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_ornaments;
	/// <summary>
	/// Number of track sections in this sequence.
	/// </summary>
	[SerializeField]
	private int m_length;
	/// <summary>
	/// Specifies the maximum speed that this is allowed to be played at.
	/// </summary>
	[SerializeField]
	private float m_maxSpeed = 40.0f;
	/// <summary>
	/// Reference to the difficulty this relates to.
	/// </summary>
	[SerializeField]
	private int m_difficulty;
	/// <summary>
	/// Reference to the track sections data.
	/// </summary>
	private TrackSectionsData m_trackSectionsData;
	/// <summary>
	/// Reference to the first section in this sequence that
	/// is never changed.
	/// </summary>
	private TrackSection m_firstSection;
	/// <summary>
	/// Reference to the final section in this sequence that
	/// is never changed.
	/// </summary>
	private TrackSection m_finalSection;
	/// <summary>
	/// Index into the entries.
	/// </summary>
	private int m_currentEntry;
	/// <summary>
	/// Indicates whether or not traversal has begun on this track section.
	/// </summary>
	private bool m_startedTraversal = false;
	/// <summary>
	/// Indicates whether or not this is still running
	/// </summary>
	private bool m_running;
	/// <summary>
	/// Indicates whether or not this is still visible. Even when the sequence
	/// is finished, it is still visible for much longer as the player travels
	/// across it into the next sequence.
	/// </summary>
	private bool m_visible;
	/// <summary>
	/// Reference to the distance at which a gap begins on this sequence - this
	/// is useful so that the player can use this for the transition decision.
	/// 
	/// If -1, then there is no gap.
	/// </summary>
	private float m_gapStartDistance = NO_GAP;
	/// <summary>
	/// Reference to hte distance at which the gap ends on this sequence - this
	/// is useful so that the player can use this for the transition decision.
	/// 
	/// If -1, then there is no gap.
	/// </summary>
	private float m_gapEndDistance = NO_GAP;
	/// <summary>
	/// Indicates whether we are currently traversing the left spline or not.
	/// </summary>
	private bool m_traversingLeftSpline = true;
	/// <summary>
	/// Reference to the entries id order (essential for recalling the order in which
	/// to display sections).
	/// </summary>
	/// <returns>The entries.</returns>
	public List<TrackSectionSequenceEntry> Entries { get { return m_entries; } }
	/// <summary>
	/// Reference to the length of the sequence (this is a constant value).
	/// </summary>
	/// <returns>The length.</returns>
	public int Length { get { return m_length; } }
	/// <summary>
	/// Reference to the ornaments to be built upon this sequence of track sections.
	/// </summary>
	/// <returns></returns>
	public List<GameObject> Ornaments { get { return m_ornaments; } }
	/// <summary>
	/// Reference to whether or not this is still running (i.e. some sections within it
	/// are still visible) - this will return false once the final section has been traversed.
	/// </summary>
	/// <returns>The running.</returns>
	public bool Running { get { return m_running; } }
	/// <summary>
	/// Reference to whether or not this is still visible (i.e. the tower and track sections
	/// within it are still visible) - this will be false once the last object is still visible
	/// after running finishes when the player has travelled far enough across teh section.
	/// </summary>
	/// <returns>The visible.</returns>
	public bool Visible { get { return m_visible; } }
	/// <summary>
	/// Reference to the current entry being run.
	/// </summary>
	/// <returns>The current entry.</returns>
	public int CurrentEntry { get { return m_currentEntry; } }
	/// <summary>
	/// Reference to entries that are left to be spawned.
	/// </summary>
	/// <returns>The entries left.</returns>
	public int EntriesLeft { get { return m_entries.Count - m_currentEntry; } }
	/// <summary>
	/// Reference to the difficulty that this sequence has been classified as.
	/// </summary>
	/// <returns>The difficulty.</returns>
	public int Difficulty { get { return m_difficulty; } }
	/// <summary>
	/// Reference to the maximum speed that this sequence of track sections is allowed
	/// to be played at.
	/// </summary>
	/// <returns>The max speed.</returns>
	public float MaxSpeed { get { return m_maxSpeed; } }
	/// <summary>
	/// Reference to whether or not traversal on this sequence has begun so that that's
	/// used in determining which track sequence to use next.
	/// </summary>
	/// <returns><c>true</c> if traversal has begun; otherwise, <c>false</c>.</returns>
	public bool TraversalHasStarted { get { return m_startedTraversal; } }
	/// <summary>
	/// Reference to whether or not this sequence has a gap - this should not be
	/// modified on sequences that are to feature overhangs, as we want to be able
	/// to be in control with our play testing.
	/// </summary>
	/// <returns>The has gap.</returns>
	public bool HasAGap { get { return m_gapStartDistance != NO_GAP; } }
	/// <summary>
	/// Reference to the distance at which the gap begins on this sequence - this
	/// is useful so that the player can use this for the transition decision.
	/// 
	/// If -1, then there is no gap.
	/// </summary>
	/// <returns>The gap start distance.</returns>
	public float GapStartDistance { get { return m_gapStartDistance ; } }
	/// <summary>
	/// Reference to hte distance at which the gap ends on this sequence - this
	/// is useful so that the player can use this for the transition decision.
	/// 
	/// If -1, then there is no gap.
	/// </summary>
	/// <returns>The gap end distance.</returns>
	public float GapEndDistance { get { return m_gapEndDistance ; } }

	public void Setup(List<TrackSection> sections, List<TrackSection> leftSections,
		List<TrackSection> rightSections, List<GameObject> ornaments,
		TrackTower.SetupFunction setupTower, float maxSpeed, int difficulty)
	{
		// An entry is built for each position in the sequence from the central, left and right
		// section lists.
		m_entries = TrackSectionSequenceEntry.SetupSequenceList(sections, leftSections, rightSections,
		                                     this.gameObject);
		m_ornaments = ornaments;
		foreach (GameObject ornament in ornaments)
		{
			ornament.transform.parent = this.transform;
			setupTower (ornament, sections, leftSections, rightSections);
		}

		m_length = CalculateLength();
		m_maxSpeed = maxSpeed;
		m_difficulty = difficulty;
	}

	private int CalculateLength()
	{
		// Entries are setup with 1 for aggregate sections but split sections gets split up into two
		// entries, so adding the additional 1 for any split start and split end section will now make
		// this a length.
		int length = 0;

		foreach (TrackSectionSequenceEntry entry in m_entries)
		{
			length += 1;
			// A split start or split end entry counts as two sections, so for example STANDARD,
			// SPLIT_START, SPLIT, SPLIT_END has a length of 6.
			if (entry.Type == TrackSectionSequenceEntry.TYPE.SPLIT_START ||
			    entry.Type == TrackSectionSequenceEntry.TYPE.SPLIT_END)
			{
				length += 1;
			}
		}

		return length;
	}
	
	public void Initialise(TrackSectionsData trackSectionsData, TileController tileController)
	{
		m_trackSectionsData = trackSectionsData;
		InitialiseOrnaments(trackSectionsData.Tile, tileController);
		InitialiseGapValues();

		if (m_maxSpeed == 0.0f)
		{
			DEBUG.ERROR ("zero max speed on track sequence section " + this.name);
		}
	}

	private void InitialiseOrnaments(GameObject tileTemplate, TileController tileController)
	{
		// On devices below the threshold the ornaments are destroyed and the list is cleared, so
		// every later loop over ornaments does nothing.
		if (EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE5))
		{
			foreach (GameObject ornament in m_ornaments)
			{
				DestroyImmediate (ornament);
			}

			m_ornaments.Clear();
		}
		else
		{
			foreach (GameObject ornament in m_ornaments)
			{
				ornament.GetComponent<TrackTower>().Initialise (tileTemplate, tileController);
			}
		}
	}

	private void InitialiseGapValues()
	{
		bool foundFirstGap = false;
		for (int i = 0; i < m_entries.Count; ++i)
		{
			// We're only looking at any standard sections, we wont be considering
			// any split sections as a gap.
			if (m_entries[i].Type == TrackSectionSequenceEntry.TYPE.STANDARD)
			{
				// Only the first run of gap sections is recorded; the gap ends at the next
				// standard section that is not a gap.
				if (m_trackSectionsData.IsGapSection(m_entries[i].Central)) 
				{
					if (!foundFirstGap) 
					{
						m_gapStartDistance = i * m_trackSectionsData.TrackSectionLength;
						// If no non-gap section follows, the gap is taken to last until the start
						// of the last entry.
						m_gapEndDistance = (m_entries.Count - 1) * m_trackSectionsData.TrackSectionLength;
						foundFirstGap = true;
					}
				}
				else if (foundFirstGap)
				{
					// Distances assume each entry is one section length, so split entries that
					// count as two are not weighted here.
					m_gapEndDistance = i * m_trackSectionsData.TrackSectionLength;
					break;
				}
			}
		}
	}
	
	public void Begin(Vector3 position, Quaternion rotation, SpeedController speed)
	{
		m_currentEntry = 0;
		m_firstSection = null;
		m_finalSection = null;
		m_running = true;
		m_visible = true;
		transform.position = position;
		transform.rotation = rotation;
		m_startedTraversal = false;

		if (EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE5))
		{
			if (m_ornaments.Count > 0)
			{
				m_ornaments.Clear();
			}
		}
		else
		{
			foreach (GameObject ornament in m_ornaments)
			{
				ornament.GetComponent<TrackTower>().MoveIn(speed, m_trackSectionsData.TrackSectionLength);
			}
		}

		// The sequence only listens to traversal events between Begin and Stop or ResetGame; each
		// Begin must be matched by one of those, or the handlers are added more than once.
		TrackController.OnTrackSectionTraversalComplete += OnTrackSectionTraversalComplete;
		TrackController.OnTrackSectionTraversalBegun += OnTrackSectionTraversalBegun;

		if (OnSequenceBegin != null)
		{
			OnSequenceBegin(this);
		}
	}

	public void ResetGame()
	{
		m_running = false;
		foreach (GameObject ornament in m_ornaments)
		{
			ornament.GetComponent<TrackTower>().ResetGame();
		}
		
		TrackController.OnTrackSectionTraversalComplete -= OnTrackSectionTraversalComplete;
		TrackController.OnTrackSectionTraversalBegun -= OnTrackSectionTraversalBegun;
	}

	public void Explode(Transform centre, float propogationSpeed)
	{
		foreach (GameObject ornament in m_ornaments)
		{
			ornament.GetComponent<TrackTower>().Explode(centre, propogationSpeed);
		}
	}

	private void OnTrackSectionTraversalBegun(TrackSection section)
	{
		// Traversal of the sequence is counted as started only when the player reaches the section
		// that was handed out first.
		if (section == m_firstSection)
		{
			m_startedTraversal = true;
			if (OnSequenceTraversalStarted != null)
			{
				OnSequenceTraversalStarted(this);
			}
		}
	}

	private void OnTrackSectionTraversalComplete(TrackSection section)
	{
		if (section == m_finalSection)
		{
			Stop ();
		}
	}

	public void Hide()
	{
		m_visible = false;
		
		foreach (GameObject ornament in m_ornaments)
		{
			ornament.GetComponent<TrackTower>().Hide();
		}
	}
	
	private void Stop()
	{
		m_running = false;
		TrackController.OnTrackSectionTraversalComplete -= OnTrackSectionTraversalComplete;
		TrackController.OnTrackSectionTraversalBegun -= OnTrackSectionTraversalBegun;

		Hide();
	}

	public TrackSection NextSection()
	{
		// The index is advanced before Complete is checked below, so the final section is found on
		// the same call that hands it out.
		TrackSectionSequenceEntry entry = m_entries[m_currentEntry++];
		TrackSection section = RetrieveTrackSection(entry, m_trackSectionsData);

		if (entry.Type == TrackSectionSequenceEntry.TYPE.SPLIT_START)
		{
			(section as AggregateTrackSection).RootSection.OnSplineChosen += delegate(bool leftChosen)
			{
				m_traversingLeftSpline = leftChosen;
			};
		}

		// m_firstSection was set to null in Begin, so this records the first section handed out
		// after each Begin.
		if (m_firstSection == null)
		{
			m_firstSection = section;
		}

		if (Complete ())
		{
			m_finalSection = section;
		}

		return section;
	}

	public bool Complete()
	{
		return m_currentEntry >= m_entries.Count;
	}

	public Transform EndPoint()
	{
		Transform result = null;
		if (m_finalSection != null)
		{
			if (m_finalSection is SingleTrackSection)
			{
				result = (m_finalSection as SingleTrackSection).Spline.LastControlPoint().gameObject.transform;
			}
			else if (m_finalSection is AggregateTrackSection)
			{
				result = (m_finalSection as AggregateTrackSection).EndPoint.transform;
			}
		}
		return result;
	}

	private TrackSection RetrieveTrackSection(TrackSectionSequenceEntry entry, TrackSectionsData sectionsData)
	{
		TrackSection result = null;
		switch (entry.Type)
		{
		case TrackSectionSequenceEntry.TYPE.STANDARD:
			result = sectionsData.MatchSection(entry.Central, null);
			break;
		case TrackSectionSequenceEntry.TYPE.SPLIT:
			// Split entries take the left or right section depending on the most recent choice
			// reported by the split start.
			if (m_traversingLeftSpline)
			{
				result = sectionsData.MatchSection(entry.Left, null);
			}
			else
			{
				result = sectionsData.MatchSection(entry.Right, null);
			}
			break;
		case TrackSectionSequenceEntry.TYPE.SPLIT_START:
		case TrackSectionSequenceEntry.TYPE.SPLIT_END:
			// Split start and split end are matched from all three lists, together with the side
			// currently being traversed.
			result = sectionsData.MatchSection(entry.Central, entry.Left, entry.Right, m_traversingLeftSpline);
			break;
		default:
			break;
		}
		
		return result;
	}
}
