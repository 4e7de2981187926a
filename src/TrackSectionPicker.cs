using UnityEngine;
using System.Collections.Generic;

public class TrackSectionPicker : MonoBehaviour
{
	/// <summary>
	/// Reference to all track sections.
	/// </summary>
	private TrackSectionsData m_trackSectionsData;
	/// <summary>
	/// Reference to all track section sequences.
	/// </summary>
	private TrackSectionSequencesData m_trackSectionSequencesData;
	/// <summary>
	/// Reference to the current sequence that contains all transition pieces.
	/// </summary>
	private TrackSectionSequence m_currentSequence;
	/// <summary>
	/// Reference to the current sequence being traversed.
	/// </summary>
	public TrackSectionSequence SequenceBeingTraversed
	{
		get
		{
			// Until the player reaches the first section of the current sequence, they are still
			// on the most recent previous sequence, which is the one shown as traversed.
			if (!m_currentSequence.TraversalHasStarted && m_previousStillActiveSequences.Count > 0)
			{
				return m_previousStillActiveSequences[m_previousStillActiveSequences.Count - 1];
			}
			return m_currentSequence;
		}
	}
	/// <summary>
	/// List of the preceeding sequences that are still active. This means
	/// that they have not yet been removed from the game due to the start
	/// of traversal or the difference between the general traversal speed
	/// of the player and the time to traverse the single section in question.
	/// 
	/// If the track sequence is still active, it should indicate that it's still
	/// visible, and has not yet finished it's remove animation.
	/// </summary>
	private List<TrackSectionSequence> m_previousStillActiveSequences = new List<TrackSectionSequence>();
	/// <summary>
	/// Reference to the current sequence.
	/// </summary>
	/// <returns>The current sequence.</returns>
	public TrackSectionSequence CurrentSequence { get { return m_currentSequence; } }
	/// <summary>
	/// Reference to the list of preceeding track section sequences that are still running.
	/// </summary>
	/// <returns>The list of preceeding track section sequences that are still running.</returns>
	public List<TrackSectionSequence> PreviousStillActiveSequences { get { return m_previousStillActiveSequences; } }
	/// <summary>
	/// Reference to the track section length.
	/// </summary>
	/// <returns>The track section length.</returns>
	public float TrackSectionLength { get { return m_trackSectionsData.TrackSectionLength; } }
	/// <summary>
	/// Reference to the level transition controller so that when Next is called, we know
	/// when to provide a transition section.
	/// </summary>
	private ILevelTransitionController m_transitionController;
	/// <summary>
	/// Reference to the current level difficulty.
	/// </summary>
	private int m_difficulty;
	/// <summary>
	/// Reference to the current level difficulty.
	/// </summary>
	/// <returns>The current level difficulty.</returns>
	public TRACK_PICKER_DIFFICULTY Difficulty { get { return (TRACK_PICKER_DIFFICULTY)m_difficulty; } set { m_difficulty = (int)value; } }

	public void Initialise(TrackSectionsData trackSectionsData, TrackSectionSequencesData trackSectionSequencesData)
	{
		m_trackSectionsData = trackSectionsData;
		m_trackSectionSequencesData = trackSectionSequencesData;
	}

	public void Reset(SpeedController speed, Vector3 initialPosition, Quaternion initialOrientation, ILevelTransitionController transitionController)
	{
		m_difficulty = 0;
		m_transitionController = transitionController;
		if (m_currentSequence != null)
		{
			// Old sequences are reset so they drop their event subscriptions before a new first
			// sequence is chosen.
			m_currentSequence.ResetGame ();
		}

		if (m_previousStillActiveSequences.Count > 0)
		{
			foreach (TrackSectionSequence sequence in m_previousStillActiveSequences)
			{
				sequence.ResetGame();
			}
			m_previousStillActiveSequences.Clear();
		}

		m_currentSequence = m_trackSectionSequencesData.ChooseFirstSequence();
		// The first sequence starts at the given start point; later sequences are attached to the
		// end of the one before them.
		m_currentSequence.Begin (initialPosition, initialOrientation, speed);
	}

	public void HandleGameOver(Transform centre, float propogationSpeed, float power)
	{
		m_trackSectionsData.Explode (centre, propogationSpeed, power);
		m_trackSectionSequencesData.Explode (centre, propogationSpeed);
		// Calling without an argument only removes sequences that have finished and adds no new
		// one.
		RefreshPreviousSequences();
	}

	public TrackSection Pick(SpeedController speed)
	{
		return NextSection (speed);
	}

	public bool Matches(TrackSectionSequence sequence, TrackSectionSequencesData.SPECIAL_SEQUENCE specialSequence)
	{
		return m_trackSectionSequencesData.Matches (sequence, specialSequence);
	}

	public int Length(TrackSectionSequencesData.SPECIAL_SEQUENCE specialSequence)
	{
		return m_trackSectionSequencesData.Length (specialSequence);
	}

	private TrackSection NextSection(SpeedController speed)
	{
		// A new sequence is only chosen once every entry of the current one has been handed out,
		// so sections are never mixed between two sequences in one pick.
		if (m_currentSequence.Complete())
		{
			TrackSectionSequence lastSequence = m_currentSequence;
			RefreshPreviousSequences(lastSequence);
			int numSectionsUntilTransition = m_transitionController.TrackSectionsUntilTransition();

			// Zero or fewer sections left until a transition means the special transition sequence
			// is used now.
			if (numSectionsUntilTransition <= 0)
			{
				m_currentSequence = m_trackSectionSequencesData.ChooseSpecialSequence(m_transitionController.TransitionSequence());
			}
			else
			{
				// If a straight lead-in is wanted, one section is set aside for it; when that
				// leaves 0, the straight sequence is chosen on its own.
				numSectionsUntilTransition = m_transitionController.ShowStraightSequenceBeforeTransition() ? numSectionsUntilTransition - 1 : numSectionsUntilTransition;
				if (numSectionsUntilTransition == 0)
				{
					m_currentSequence = m_trackSectionSequencesData.ChooseSequence("Straight");
				}
				else
				{
					m_currentSequence = m_trackSectionSequencesData.ChooseSequence(m_currentSequence.gameObject.PreClonedName(), numSectionsUntilTransition, speed, m_difficulty);
				}
			}

			// The finished sequence's end point is used as the start of the new one; that end
			// point is only set after its final section has been handed out.
			Transform attachTo = lastSequence.EndPoint();
			m_currentSequence.Begin(attachTo.position, attachTo.rotation, speed);
		}
		
		return m_currentSequence.NextSection();
	}

	/// <summary>
	/// Finished sequences are collected first and removed afterwards, because removing from a list
	/// while looping over it with foreach would throw.
	/// </summary>
	private void RefreshPreviousSequences(TrackSectionSequence lastSequence = null)
	{
		List<TrackSectionSequence> finishedSequences = new List<TrackSectionSequence>();
		foreach (TrackSectionSequence previousSequence in m_previousStillActiveSequences)
		{
			if (!previousSequence.Running)
			{
				finishedSequences.Add(previousSequence);
			}
		}
		
		foreach (TrackSectionSequence finishedSequence in finishedSequences)
		{
			m_previousStillActiveSequences.Remove(finishedSequence);
		}

		if (lastSequence != null)
		{
			m_previousStillActiveSequences.Add(lastSequence);
		}
	}
}
