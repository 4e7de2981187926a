/*
 * Stores an ordered list of layout names plus selection data, and steps through the names during
 * play. Reset sets how many layouts to show and rewinds. Each NextLayout call advances and returns
 * the next name, wrapping back when the sequence loops. Complete reports when enough layouts have
 * been shown or a non-looping list is used up. A sequence loops only when it is tied to no
 * specific track sequence or section, and with an intro the first name is skipped on every wrap.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleLayoutSequence : MonoBehaviour 
{
    [SerializeField] private List<string> m_entries = new List<string>();
    [SerializeField] private List<string> m_specificTrackSequences = new List<string>();
    [SerializeField] private List<string> m_specificTrackSections = new List<string>();

    [SerializeField] private bool m_halfWidth;
    [SerializeField] private bool m_intro;
    [SerializeField] private float m_maxSpeed = 40.0f;
    [SerializeField] private int m_difficulty;

    private int m_numLayoutsShown = 0;
    private int m_targetLayouts = 0;
    /// <summary>
    /// Starts at -1 so that the first NextLayout lands on index 0.
    /// </summary>
    private int m_currentEntry = -1;


    public List<string> Entries
    {
        get
        {
            return m_entries;
        }
    }

    public List<string> SpecificSequences
    {
        get
        {
            return m_specificTrackSequences;
        }
    }

    public List<string> SpecificSections
    {
        get
        {
            return m_specificTrackSections;
        }
    }

    public bool HalfWidth
    {
        get
        {
            return m_halfWidth;
        }
    }

    public bool HasIntro
    {
        get
        {
            return m_intro;
        }
    }

    public int Difficulty
    {
        get
        {
            return m_difficulty;
        }
    }

    public float MaxSpeed
    {
        get
        {
            return m_maxSpeed;
        }
    }

    /// <summary>
    /// Number of names repeated on each wrap: with an intro and 4 entries, the loop has 3.
    /// </summary>
    public int LoopSize
    {
        get
        {
            return (m_intro) ? m_entries.Count - 1 : m_entries.Count;
        }
    }

    public void Setup(List<ObstacleLayoutSequenceEditorEntry> editorEntries, List<string> specificTrackSequences, List<string> specificTrackSections, bool halfWidth, bool intro, float maxSpeed, int difficulty)
    {
        foreach (ObstacleLayoutSequenceEditorEntry entry in editorEntries)
        {
            m_entries.Add(entry.LayoutName);
        }

        m_specificTrackSequences = specificTrackSequences;
        m_specificTrackSections = specificTrackSections;
        m_halfWidth = halfWidth;
        m_intro = intro;
        m_maxSpeed = maxSpeed;
        m_difficulty = difficulty;
    }

    public void Reset(int targetLayoutsToShow)
    {
        m_targetLayouts = targetLayoutsToShow;
        m_currentEntry = -1;
        m_numLayoutsShown = 0;
    }

    public bool Loops()
    {
        return m_specificTrackSequences.Count == 0 && m_specificTrackSections.Count == 0;
    }

    public string NextLayout() 
    {
        m_currentEntry++;
        m_numLayoutsShown++;
        // Wrap example: with 4 entries and an intro, the call after index 3 goes to index 1, not
        // 0. A non-looping sequence runs past the end instead.
        if (m_currentEntry >= m_entries.Count && Loops())
        {
            m_currentEntry = (m_intro) ? 1 : 0;
        }

        if (m_currentEntry < m_entries.Count)
        {
            return m_entries[m_currentEntry];
        }
        // Null once a non-looping sequence has no names left, and also when the list is empty.
        return null;
    }

    public bool Complete()
    {
        // With a target of 3, this is true after the third NextLayout call. A non-looping sequence
        // is also complete once the current entry is the last one.
        if ((!Loops() && m_currentEntry >= m_entries.Count - 1) || m_numLayoutsShown >= m_targetLayouts)
        {
            return true;
        }

        return false;
    }

}
