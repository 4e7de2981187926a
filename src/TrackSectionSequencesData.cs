/*
 * Instantiates every track section sequence prefab and picks sequences for play, keeping ordinary
 * sequences and the four special ones in separate dictionaries keyed by template name. Initialise
 * must run first: it loads the sequences, clones the already created First sequence into a
 * FIRST_DUPE copy, asks TrackSectionsData for extra section instances for the First entries, and
 * only then moves the special sequences out. ChooseSequence filters ordinary sequences by name,
 * speed, length, difficulty and running state, then makes a random pick weighted by length that
 * favours sequences not among the five most recent. Explode forwards to running sequences in both
 * dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrackSectionSequencesData : MonoBehaviour
{
	public enum SPECIAL_SEQUENCE
	{
		FIRST,
		FIRST_DUPE,
		INTER_LEVEL_CLASSIC,
		INTER_LEVEL_RUSH,

		NUM_SPECIAL_SEQUENCES
	}

	private Dictionary<string, TrackSectionSequence> m_sequences;
	private Dictionary<string, TrackSectionSequence> m_specialSequences;

	/// <summary>
	/// Indexed by SPECIAL_SEQUENCE values, so the order must match the enum, and each name must be
	/// a sequence template name or the dictionary lookups throw.
	/// </summary>
	private string[] SPECIAL_SEQEUNCE_NAMES = new string[] { "First", "FirstDupe", "InterLevel", "InterLevelRush" };

	/// <summary>
	/// Recent picks, capacity five; a candidate found here has its weight cut to a quarter.
	/// </summary>
	private CircularBuffer<TrackSectionSequence> m_recentSequences = new CircularBuffer<TrackSectionSequence>(5, CircularBuffer<TrackSectionSequence>.TYPE.FIFO);
    private string[] m_testSequences;

	public void Initialise(TrackSectionsData trackSectionsData, TileController tileController)
	{
		var parent = new GameObject("Track Section Sequences");

		m_sequences = LoadSequences(trackSectionsData, tileController, parent);
		// The duplicate is instantiated from the First sequence already created, not from a
		// template.
		var firstDupe = CreateSequence(m_sequences[SPECIAL_SEQEUNCE_NAMES[(int)SPECIAL_SEQUENCE.FIRST]].gameObject, trackSectionsData, tileController, parent);
		m_sequences.Add(SPECIAL_SEQEUNCE_NAMES[(int)SPECIAL_SEQUENCE.FIRST_DUPE], firstDupe);
		// Only entries of the First sequence get extra section instances; any non-standard entry
		// there just logs an error.
		AddAdditionalTrackSectionDuplicates(trackSectionsData, m_sequences[SPECIAL_SEQEUNCE_NAMES[(int)SPECIAL_SEQUENCE.FIRST]]);
		// Must run after FIRST_DUPE is added, because it moves all four special names out of
		// m_sequences, so random choice never returns a special sequence.
		m_specialSequences = CreateSpecialSequences(m_sequences);
	}

	private Dictionary<string, TrackSectionSequence> CreateSpecialSequences(Dictionary<string, TrackSectionSequence> allSeqeunces)
	{
		var specialSequences = new Dictionary<string, TrackSectionSequence>();

		// Removing each name from the source keeps the two sets disjoint; a missing name throws
		// KeyNotFoundException.
		for (int idx = 0; idx < (int)SPECIAL_SEQUENCE.NUM_SPECIAL_SEQUENCES; ++idx)
		{
			var name = SPECIAL_SEQEUNCE_NAMES[idx];
			specialSequences.Add(name, allSeqeunces[name]);
			allSeqeunces.Remove(name);
		}

		return specialSequences;
	}

	public TrackSectionSequence ChooseSequence(string excluded, int maxLength, SpeedController speed, int difficulty)
	{
        // When test names are set, returns the first one unless it is the excluded name, then the
        // second, skipping filters and recent tracking.
        if (m_testSequences != null)
        {
            if (excluded == m_testSequences[0])
            {
                return m_sequences[m_testSequences[1]];
            }
            else
            {
                return m_sequences[m_testSequences[0]];
            }
        }
        else
        {
		    // A candidate must differ from excluded, allow the current target speed, fit within
		    // maxLength, not exceed difficulty and not already be running.
		    var candidates = m_sequences.Values.Where(seq => (seq.PreClonedName() != excluded &&
															speed.Target <= seq.MaxSpeed && 
															seq.Length <= maxLength && 
															seq.Difficulty <= difficulty && 
															!seq.Running)).ToList();
		
		    // An empty list is only logged; the weighted pick then returns null, and that null
		    // still goes into the recent buffer.
		    if (candidates.Count == 0)
		    {
			    DEBUG.ERROR("Failed to choose track sequence with maxLength " + maxLength + " and difficulty " + difficulty + ". Add more sequences...");
		    }

		    var chosen = ChooseSequence(candidates, m_recentSequences, difficulty);
		    m_recentSequences.Add(chosen);

		    return chosen;
        }
	}

	private TrackSectionSequence ChooseSequence(List<TrackSectionSequence> candidates, CircularBuffer<TrackSectionSequence> recents, float difficulty)
	{
		float[] chooseProbailities;
		// Roulette pick: r is uniform in [0, weightSum] and the first candidate whose running sum
		// reaches r wins; with weights 4 and 0.5 (sum 4.5), r = 4.2 passes 4 and lands on the
		// second.
		float weightSum = DetermineSequenceChooseProbabilities(candidates, recents, difficulty, out chooseProbailities);
		float r = Random.Range(0f, weightSum);
		weightSum = 0f;
		for (int idx = 0; idx < candidates.Count; ++idx)
		{
			weightSum += chooseProbailities[idx];

			if (r <= weightSum)
			{
				return candidates[idx];
			}
		}

		// Reached when candidates is empty, since the last running sum equals the total r was
		// drawn against.
		return null;
	}

	private float DetermineSequenceChooseProbabilities(List<TrackSectionSequence> sequences, CircularBuffer<TrackSectionSequence> recents, float difficulty, out float[] probabilities)
	{
		var sum = 0f;
		probabilities = new float[sequences.Count];
		for (int idx = 0; idx < sequences.Count; ++idx)
		{
			probabilities[idx] = DetermineSequenceChooseProbability(sequences[idx], recents, difficulty);
			sum += probabilities[idx];
		}
		return sum;
	}

	/// <summary>
	/// Weight is the sequence length, quartered if recently chosen; a recent sequence of length 6
	/// weighs 1.5 against 6 otherwise.
	/// </summary>
	private float DetermineSequenceChooseProbability(TrackSectionSequence sequence, CircularBuffer<TrackSectionSequence> recents, float difficulty)
	{
        // more likely for longer sequences and fewer recent sequences
		float probability = sequence.Length;
        probability *= recents.Contains(sequence) ? 0.25f : 1f;		
        return probability;
	}

	/// <summary>
	/// Returns the First sequence unless it is currently visible, then its duplicate, so the
	/// opening sequence can be placed again while the other copy is still shown.
	/// </summary>
	public TrackSectionSequence ChooseFirstSequence()
	{
		var sequence = m_specialSequences[SPECIAL_SEQEUNCE_NAMES[(int)SPECIAL_SEQUENCE.FIRST]];
		if (sequence.Visible)
		{
			sequence = m_specialSequences[SPECIAL_SEQEUNCE_NAMES[(int)SPECIAL_SEQUENCE.FIRST_DUPE]];
		}
		return sequence;
	}

	/// <summary>
	/// Looks up ordinary sequences only; after Initialise a special name throws here.
	/// </summary>
	public TrackSectionSequence ChooseSequence(string sequenceName)
	{
		return m_sequences[sequenceName];
	}

	public TrackSectionSequence ChooseSpecialSequence(SPECIAL_SEQUENCE sequence)
	{
		return m_specialSequences[SPECIAL_SEQEUNCE_NAMES[(int)sequence]];
	}

	/// <summary>
	/// Reference comparison against the stored special instance.
	/// </summary>
	public bool Matches(TrackSectionSequence sequence, SPECIAL_SEQUENCE specialSequence)
	{
		return sequence == m_specialSequences[SPECIAL_SEQEUNCE_NAMES[(int)specialSequence]];
	}

	public int Length(SPECIAL_SEQUENCE specialSequence)
	{
		var sequence = m_specialSequences[SPECIAL_SEQEUNCE_NAMES[(int)specialSequence]];
		return sequence.Length;
	}

	public void Explode (Transform centre, float propogationSpeed)
	{
		ExplodeSequences(m_sequences, centre, propogationSpeed);
		ExplodeSequences(m_specialSequences, centre, propogationSpeed);
	}

	private void ExplodeSequences(Dictionary<string, TrackSectionSequence> sequences, Transform centre, float propogationSpeed)
	{
		foreach (TrackSectionSequence sequence in sequences.Values)
		{
			if (sequence.Running)
			{
				sequence.Explode(centre, propogationSpeed);
			}
		}
	}

	/// <summary>
	/// Keys are template names, so two templates with the same name throw on Add; with no templates
	/// only an error is logged and null comes back, which the lookups in Initialise cannot handle.
	/// </summary>
	private Dictionary<string, TrackSectionSequence> LoadSequences(TrackSectionsData trackSectionsData, TileController tileController, GameObject parent)
	{
		Dictionary<string, TrackSectionSequence> sequences = null;
		var sequenceTemplates = trackSectionsData.TrackSectionSequenceTemplates;
		if (sequenceTemplates.Length > 0)
		{
			sequences = new Dictionary<string, TrackSectionSequence>();
			for (int sequenceIdx = 0 ; sequenceIdx < sequenceTemplates.Length ; ++sequenceIdx)
			{
				sequences.Add(sequenceTemplates[sequenceIdx].name, CreateSequence(sequenceTemplates[sequenceIdx], trackSectionsData, tileController, parent));
			}
		}
		else
		{
			DEBUG.ERROR("no track section sequences");
		}
		return sequences;
	}

	/// <summary>
	/// Returns null when the instance is not a GameObject or has no TrackSectionSequence; the
	/// instance is parented before its Initialise runs.
	/// </summary>
	private TrackSectionSequence CreateSequence(Object sequenceTemplate, TrackSectionsData trackSectionsData, TileController tileController, GameObject parent)
	{
		var newSequencePrefab = Instantiate(sequenceTemplate) as GameObject;
		if (newSequencePrefab != null)
		{
			var sequence = newSequencePrefab.GetComponent<TrackSectionSequence>();
			if (sequence != null)
			{
				sequence.gameObject.transform.parent = parent.transform;
				sequence.Initialise(trackSectionsData, tileController);
				return sequence;
			}
			else
			{
				DEBUG.ERROR("no track section sequence script on track section sequence prefab");
			}
		}
		return null;
	}

	private void AddAdditionalTrackSectionDuplicates(TrackSectionsData trackSectionsData, TrackSectionSequence sequence)
	{
		foreach (TrackSectionSequenceEntry entry in sequence.Entries)
		{
			if (entry.Type == TrackSectionSequenceEntry.TYPE.STANDARD)
			{
				trackSectionsData.AddDuplicateSection(entry.Central);
			}
			else
			{
				DEBUG.ERROR("Adding non standard duplicate sections is not supported");
			}
		}
	}
}
