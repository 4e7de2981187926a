/*
 * Loads every obstacle layout sequence from the ObstacleLayoutSequences resources under one parent
 * and sorts them for selection. Sequences that name track sequences or track sections are filed
 * under those names, and the rest go into full-width and half-width pools. NextSequence chooses a
 * candidate list in priority order, picks at random among the sequences that fit the difficulty
 * and current target speed, and resets the choice with a layout count fitted to the track entries
 * left. A test sequence, when named, overrides this choice whenever its width fits the section.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ObstacleLayoutSequenceData : MonoBehaviour 
{
    private const int DEFAULT_LAYOUTS_TO_SHOW = 3;
    
    private GameObject m_dataParent;
    private List<ObstacleLayoutSequence> m_layoutSequences;
    private Dictionary<string, List<ObstacleLayoutSequence>> m_specificForTrackSequences;
    private Dictionary<string, List<ObstacleLayoutSequence>> m_specificForTrackSections;
    private List<ObstacleLayoutSequence> m_nonSpecificFullLayouts;
    private List<ObstacleLayoutSequence> m_nonSpecificHalfLayouts;

    private ObstacleLayoutSequence m_testSequence;
    /// <summary>
    /// Load compares each sequence name against this, so it must be set before Awake runs Load.
    /// </summary>
    private string m_testSequenceName = string.Empty;

    private void Awake()
    {
        m_dataParent = new GameObject("ObstacleLayoutSequences");
        m_layoutSequences = Load(m_dataParent);
        m_specificForTrackSequences = CreateTrackSequenceSpecifics(m_layoutSequences);
        m_specificForTrackSections = CreateTrackSectionSpecifics(m_layoutSequences);
        // The specific dictionaries must be built before these two pools, because
        // IsinOneOfTheSpecificsLists reads them.
        m_nonSpecificFullLayouts = m_layoutSequences.Where(sequence => { return ((!IsinOneOfTheSpecificsLists(sequence)) && (sequence.HalfWidth == false)); }).ToList();
        m_nonSpecificHalfLayouts = m_layoutSequences.Where(sequence => { return ((!IsinOneOfTheSpecificsLists(sequence)) && (sequence.HalfWidth == true)); }).ToList();
    }

    public bool SpecificSequenceRequired(TrackSectionSequence currentSequence, TrackSection currentSection)
    {
        // Matches on the PreClonedName of the track sequence and section objects, looked up among
        // the names listed in each sequence's specific lists.
        if (m_specificForTrackSequences.ContainsKey(currentSequence.gameObject.PreClonedName()) || m_specificForTrackSections.ContainsKey(currentSection.gameObject.PreClonedName()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True if the given sequence is listed under the current track sequence's name or under the
    /// current section's name.
    /// </summary>
    public bool MatchesRequiredSequence(ObstacleLayoutSequence sequence, TrackSectionSequence currentSequence, TrackSection currentSection)
    {   
        string sequenceName = currentSequence.gameObject.PreClonedName();
        string sectionName = currentSection.gameObject.PreClonedName();

        if ((m_specificForTrackSequences.ContainsKey(sequenceName) && m_specificForTrackSequences[sequenceName].Contains(sequence)) || 
             m_specificForTrackSections.ContainsKey(sectionName) && m_specificForTrackSections[sectionName].Contains(sequence))
        {
            return true;
        }
        return false;
    }

    public ObstacleLayoutSequence NextSequence(TrackSectionSequence currentSequence, TrackSection currentSection, SpeedController speed, int difficulty)
    {
        if (m_testSequence != null)
        {
            // The test sequence is used when a full-width test sequence meets a section ending at
            // full width, or a half-width one meets a section that starts or ends at half width.
            // Otherwise normal selection runs.
            if ((currentSection.EndWidth == TrackData.TrackWidthInTiles && m_testSequence.HalfWidth == false) ||
                ((currentSection.EndWidth == TrackData.HalfTrackWidthInTiles || currentSection.StartWidth == TrackData.HalfTrackWidthInTiles) && m_testSequence.HalfWidth == true))
            {
                return m_testSequence;
            }
        }
        
        ObstacleLayoutSequence sequence = null;
        // The order is track sequence specifics, then track section specifics, then the full-width
        // pool for a single-track section ending at full width, and otherwise the half-width pool.
        if (m_specificForTrackSequences.ContainsKey(currentSequence.gameObject.PreClonedName()))
        {
            sequence = Pick(m_specificForTrackSequences[currentSequence.gameObject.PreClonedName()], speed, difficulty);
        }
        else if (m_specificForTrackSections.ContainsKey(currentSection.gameObject.PreClonedName()))
        {
            sequence = Pick(m_specificForTrackSections[currentSection.gameObject.PreClonedName()], speed, difficulty);
        }
        else if ((currentSection is SingleTrackSection) && currentSection.EndWidth == TrackData.TrackWidthInTiles)
        {
            sequence = Pick(m_nonSpecificFullLayouts, speed, difficulty);
        }
        else
        {
            sequence = Pick(m_nonSpecificHalfLayouts, speed, difficulty);
        }

        int numToShow = DetermineNumLayoutsToShow(sequence, currentSequence);

        // The same instance is returned on every pick of it, and Reset rewinds it.
        sequence.Reset(numToShow);

        return sequence;
    }

    private int DetermineNumLayoutsToShow(ObstacleLayoutSequence obstacleSequence, TrackSectionSequence currentTrackSectionSequence)
    {
		int layoutToShow = Mathf.Max(DEFAULT_LAYOUTS_TO_SHOW, obstacleSequence.Entries.Count);
        // The count is at least three, or the whole entry list if that is longer. All remaining
        // track entries are used instead when the leftover is positive, less than one more batch
        // and a multiple of LoopSize. With 3 to show, 5 entries left and a loop size of 2, the
        // leftover is 2, 5 < 6 and 2 % 2 = 0, so 5 is returned.
        int remaining = currentTrackSectionSequence.EntriesLeft - layoutToShow;
        if (remaining > 0 && currentTrackSectionSequence.EntriesLeft > layoutToShow && currentTrackSectionSequence.EntriesLeft < (layoutToShow * 2) && remaining % obstacleSequence.LoopSize == 0)
        {
            return currentTrackSectionSequence.EntriesLeft;
        }
        return layoutToShow;
    }

    private ObstacleLayoutSequence Pick(List<ObstacleLayoutSequence> sequences, SpeedController speed, int difficulty)
    {
        // Keeps sequences whose difficulty is at most the requested one and whose MaxSpeed is at
        // least the speed target. If none qualify, it falls back to the whole list.
        List<ObstacleLayoutSequence> picks = sequences.Where(seq => { return seq.Difficulty <= difficulty && speed.Target <= seq.MaxSpeed; }).ToList();
        if (picks.Count == 0)
        {
            picks = sequences;
            DEBUG.ERROR("Failed to choose obstacle sequence with difficulty " + difficulty + ". Add more sequences...");
        }
        // The candidate list must not be empty: Random.Range(0, 0) returns 0, and indexing then
        // throws.
        return picks[Random.Range(0, picks.Count)];
    }

    private List<ObstacleLayoutSequence> Load(GameObject dataParent) 
    {
        Object[] obstacleSequences = Resources.LoadAll("ObstacleLayoutSequences");
        List<ObstacleLayoutSequence> sequences = new List<ObstacleLayoutSequence>();
        for (int i = 0; i < obstacleSequences.Length; i++) 
        {
            GameObject obj = Instantiate(obstacleSequences[i]) as GameObject;
            // Names each instance after its resource, so that Unity's clone suffix is not part of
            // the name.
            obj.name = obstacleSequences[i].name;
            obj.transform.parent = dataParent.transform;
            sequences.Add(obj.GetComponent<ObstacleLayoutSequence>());
            if (m_testSequenceName != string.Empty && obj.name == m_testSequenceName)
            {
                m_testSequence = obj.GetComponent<ObstacleLayoutSequence>();
            }
        }

        return sequences;
    }

    private Dictionary<string, List<ObstacleLayoutSequence>> CreateTrackSequenceSpecifics(List<ObstacleLayoutSequence> layoutSequences)
    {
        Dictionary<string, List<ObstacleLayoutSequence>> seqSpecificDictionary = new Dictionary<string, List<ObstacleLayoutSequence>>();
        foreach (ObstacleLayoutSequence layoutSequence in layoutSequences)
        {
            foreach (string trackSequence in layoutSequence.SpecificSequences)
            {
                // A sequence that lists the same name twice is added twice to that name's list.
                if (!seqSpecificDictionary.ContainsKey(trackSequence))
                {
                    seqSpecificDictionary.Add(trackSequence, new List<ObstacleLayoutSequence>());
                }
                seqSpecificDictionary[trackSequence].Add(layoutSequence);
            }
        }
        return seqSpecificDictionary;
    }

    private Dictionary<string, List<ObstacleLayoutSequence>> CreateTrackSectionSpecifics(List<ObstacleLayoutSequence> layoutSequences)
    {
        Dictionary<string, List<ObstacleLayoutSequence>> seqSpecificDictionary = new Dictionary<string, List<ObstacleLayoutSequence>>();
        foreach (ObstacleLayoutSequence layoutSequence in layoutSequences)
        {
            foreach (string trackSection in layoutSequence.SpecificSections)
            {
                if (!seqSpecificDictionary.ContainsKey(trackSection))
                {
                    seqSpecificDictionary.Add(trackSection, new List<ObstacleLayoutSequence>());
                }
                seqSpecificDictionary[trackSection].Add(layoutSequence);
            }
        }
        return seqSpecificDictionary;
    }

    /// <summary>
    /// Scans every list in both dictionaries, and it is used only while building the pools in
    /// Awake.
    /// </summary>
    private bool IsinOneOfTheSpecificsLists(ObstacleLayoutSequence match)
    {
        foreach (string trackSequence in m_specificForTrackSequences.Keys)
        {
            if (m_specificForTrackSequences[trackSequence].Contains(match))
            {
                return true;
            }
        }

        foreach (string trackSection in m_specificForTrackSections.Keys)
        {
            if (m_specificForTrackSections[trackSection].Contains(match))
            {
                return true;
            }
        }

        return false;
    }

}
