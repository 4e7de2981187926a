/*
 * Holds one instanced obstacle layout as a list of entries and runs them as a group. Initialise
 * passes obstacle data to every entry. Begin stores the track section, starts each entry and
 * subscribes to the traversal-complete event of TrackController; UpdateLayout then ticks the
 * entries, but only while running. When that event reports the stored section, either directly or
 * inside an aggregate section, End releases the entries' obstacles and unsubscribes, so the layout
 * can be picked again. ResetGame also unsubscribes and clears the running flag, but it leaves the
 * stored section as it was.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleLayout : MonoBehaviour
{
    [SerializeField] private List<ObstacleLayoutEntry>  m_entries;
    [SerializeField] private bool m_halfWidth;
    /// <summary>
    /// Section passed to Begin. End sets it to null, and the traversal handler compares each
    /// incoming section against it.
    /// </summary>
    private TrackSection m_section;
    private bool m_running;

    public List<ObstacleLayoutEntry> Entries
    {
        get
        {
            return m_entries;
        }
    }

    public bool HalfWidth
    {
        get
        {
            return m_halfWidth;
        }
    }

    public bool Running
    {
        get
        {
            return m_running;
        }
    }

    /// <summary>
    /// Reparents every given entry under this object and keeps the given list itself as the entry
    /// list.
    /// </summary>
    public void Setup(List<ObstacleLayoutEntry> entries, bool halfWidth)
    {
        m_entries = entries;
        m_halfWidth = halfWidth;
        foreach (ObstacleLayoutEntry entry in entries)
        {
            entry.transform.parent = gameObject.transform;
        }
    }

    public void Initialise(ObstaclesData obstaclesData)
    {
        foreach (ObstacleLayoutEntry entry in m_entries)
        {
            entry.Initialise(obstaclesData);
        }
    }
	
	public void ResetGame()
    {
        foreach (ObstacleLayoutEntry entry in m_entries)
        {
            entry.ResetGame();
        }

        TrackController.OnTrackSectionTraversalComplete -= OnTrackSectionTraversed;
        m_running = false;
    }
    
    public void Explode(Transform centre, float propogationSpeed, float power)
    {
        foreach (ObstacleLayoutEntry entry in m_entries)
        {
            entry.Explode(centre, propogationSpeed, power);
        }
    }

    public void Begin(TrackSection section, SpeedController speed, float sectionTime, float delay)
    {
        m_section = section;
        foreach (ObstacleLayoutEntry entry in m_entries)
        {
            entry.Begin(section, speed, sectionTime, delay);
        }

        // Each Begin adds one subscription, and End or ResetGame removes it, so Begin must be
        // paired with one of them.
        TrackController.OnTrackSectionTraversalComplete += OnTrackSectionTraversed;
        m_running = true;
    }

    public void End()
    {
        m_section = null;
        foreach (ObstacleLayoutEntry entry in m_entries)
        {
            entry.End();
        }

        TrackController.OnTrackSectionTraversalComplete -= OnTrackSectionTraversed;
        m_running = false;
    }

    /// <summary>
    /// Does nothing unless Begin has run and neither End nor ResetGame has run since.
    /// </summary>
    public void UpdateLayout()
    {
        if (m_running)
        {
            foreach (ObstacleLayoutEntry entry in m_entries)
            {
                entry.UpdateEntry();
            }
        }
    }

    private void OnTrackSectionTraversed(TrackSection section)
    {
        // For an aggregate section, the layout ends if its stored section is the root or either of
        // the first two entries of OtherSections.
        if (section is AggregateTrackSection)
        {
            AggregateTrackSection aggSection = section as AggregateTrackSection;
            if (aggSection.RootSection == m_section || aggSection.OtherSections[0] == m_section || aggSection.OtherSections[1] == m_section)
            {
                End();
            }
        }
        else if (section == m_section)
        {
            End();
        }
    }
}
