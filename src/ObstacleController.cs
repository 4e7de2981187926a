/*
 * Chooses and runs obstacle layouts for track sections as the track spawns them. Initialise adds
 * the obstacle, layout and sequence data components. Start subscribes to TrackController's
 * section-spawned event, so Initialise has to run before any section is spawned. For each spawned
 * section a layout sequence is kept or replaced, and its next layout name is taken. That layout is
 * then picked, started with a traversal time and delay, and added to the active list. Update
 * advances every active layout and drops the ones no longer running.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObstacleController: MonoBehaviour
{
    private ObstaclesData m_obstaclesData = null;
    private ObstacleLayoutData m_obstacleLayoutData = null;
    private ObstacleLayoutSequenceData m_obstacleLayoutSequenceData = null;
    /// <summary>
    /// Filled by PickAndStartLayout, pruned in Update and cleared by ResetGame.
    /// </summary>
    private List<ObstacleLayout> m_activeLayouts = new List<ObstacleLayout>();
    private ObstacleLayoutSequence m_currentLayoutSequence = null;
    /// <summary>
    /// Stored as an int and cast to and from OBSTACLE_DIFFICULTY by the property; sequence
    /// selection receives the int.
    /// </summary>
    private int m_difficulty = 0;

    private CircularBuffer<string> m_activeLayoutsNames = new CircularBuffer<string>(3, CircularBuffer<string>.TYPE.FIFO); 
    /// <summary>
    /// A scratch list reused each frame, so finished layouts are removed after the foreach rather
    /// than during it, which would invalidate the enumeration.
    /// </summary>
    private List<ObstacleLayout> m_finished = new List<ObstacleLayout>();

    public ObstaclesData ObstaclesData
    {
        get
        {
            return m_obstaclesData;
        }
    }

    public List<ObstacleLayout> ActiveLayouts
    {
        get
        {
            return m_activeLayouts;
        }
    }
    public OBSTACLE_DIFFICULTY Difficulty
    {
        get
        {
            return (OBSTACLE_DIFFICULTY)m_difficulty;
        }
        set
        {
            m_difficulty = (int)value;
        }
    }

    public void Initialise(TileController tileController, ColourController colourController)
    {
        // Create the obstacle data.
        m_obstaclesData = gameObject.AddComponent<ObstaclesData>();
        m_obstaclesData.Initialise(tileController, colourController);

        // Create the layout data.
        m_obstacleLayoutData = gameObject.AddComponent<ObstacleLayoutData>();
        m_obstacleLayoutData.Initialise(m_obstaclesData);

        // Create the sequence data.
        m_obstacleLayoutSequenceData = gameObject.AddComponent<ObstacleLayoutSequenceData>();
    }
  
    void Start()
    {
        // Subscribe to track section spawn messages.
        TrackController.OnTrackSectionSpawned += OnTrackSectionSpawned;
    }
    
    public void ResetGame()
    {
        m_obstacleLayoutData.ResetGame();
        // Clearing the sequence makes DetermineObstacleLayoutSequence fetch a fresh one for the
        // next section.
        m_currentLayoutSequence = null;
        m_difficulty = 0;
        m_activeLayouts.Clear();
    }

    public void Explode(Transform centre, float propogationSpeed, float power)
    {
        m_obstacleLayoutData.Explode(centre, propogationSpeed, power);
    }

    void Update()
    {
        m_finished.Clear();
        foreach(var layout in m_activeLayouts)
        {
            // Update the layout.
            layout.UpdateLayout();

            // Its life is over...
            if(!layout.Running)
                m_finished.Add(layout);
        }

        // Remove any finished layouts.
        foreach(var endedLayout in m_finished)
            m_activeLayouts.Remove(endedLayout);
    }

    void OnTrackSectionSpawned(TrackSection section,  TrackSectionSequence trackSectionSequence, float trackSectionLength, SpeedController speed)
    {
        // This is the time to cross one section at target speed: a 40-unit section at target speed
        // 20 gives 2 seconds.
        float sectionTraversalTime = trackSectionLength / speed.Target;

        if(section is AggregateTrackSection)
        {
            AggregateTrackSection aggregateSection = (section as AggregateTrackSection);

            // If convering, we only need to handle the next two sections.
            if(aggregateSection.Converging)
            {
                // When converging, only the two branch sections get obstacles; they share one
                // layout and start with no delay.
                NextLayout(aggregateSection.OtherSections[0], aggregateSection.OtherSections[1], trackSectionSequence, speed, sectionTraversalTime, 0);
            }
            else
            {
                // Otherwise, we need to pick a new layout for the other two, then a common layout for the child sections.
                NextLayout(aggregateSection.RootSection, trackSectionSequence, speed, sectionTraversalTime, 0);
                // The branches start one traversal time later, once the root section has been
                // crossed.
                NextLayout(aggregateSection.OtherSections[0], aggregateSection.OtherSections[1], trackSectionSequence, speed, sectionTraversalTime, sectionTraversalTime);
            }
        }
        else
        {
            // Otherwise, just handle the section.
            NextLayout(section, trackSectionSequence, speed, sectionTraversalTime, 0);
        }
    }

    /// <summary>
    /// For a single section, the sequence is refreshed if needed before its next name is consumed,
    /// so each call uses one name for one layout.
    /// </summary>
    private void NextLayout(TrackSection trackSection, TrackSectionSequence trackSectionSequence,  SpeedController speed, float sectionTraversalTime, float delay)
    {
        // Determine the layout sequence.
        m_currentLayoutSequence = DetermineObstacleLayoutSequence(m_currentLayoutSequence, trackSection, trackSectionSequence, m_obstacleLayoutSequenceData, speed, m_difficulty);

        // Get the layout from the sequence...
        string nextLayout = m_currentLayoutSequence.NextLayout();
        m_activeLayoutsNames.Add(nextLayout);

        // Pick the layout, activate it...
        PickAndStartLayout(trackSection, nextLayout, speed, sectionTraversalTime, delay);
    }

    /// <summary>
    /// One name is taken from the sequence, and that layout name is picked and started for both
    /// sections, so parallel branches get matching obstacles; the sequence is judged against
    /// trackSection0 only.
    /// </summary>
    private void NextLayout(TrackSection trackSection0, TrackSection trackSection1, TrackSectionSequence trackSectionSequence,  SpeedController speed, float sectionTraversalTime, float delay)
    {
        // Determine the layout sequence.
        m_currentLayoutSequence = DetermineObstacleLayoutSequence(m_currentLayoutSequence, trackSection0, trackSectionSequence, m_obstacleLayoutSequenceData, speed, m_difficulty);

        // Get the layout from the sequence...
        string nextLayout = m_currentLayoutSequence.NextLayout();
        m_activeLayoutsNames.Add(nextLayout);

        // Pick the layout, activate it...
        PickAndStartLayout(trackSection0, nextLayout, speed, sectionTraversalTime, delay);
        PickAndStartLayout(trackSection1, nextLayout, speed, sectionTraversalTime, delay);
    }

    private ObstacleLayoutSequence DetermineObstacleLayoutSequence(ObstacleLayoutSequence current, TrackSection trackSection, TrackSectionSequence trackSectionSequence, ObstacleLayoutSequenceData obstacleSequenceData, SpeedController speed, int difficulty)
    {
        // A new sequence is fetched when there is none or the current one is complete. It is also
        // fetched when this section requires a specific sequence the current one does not match,
        // or when the widths disagree. Because && binds tighter than ||, the width test stands on
        // its own.
        if(current == null || (current != null && (current.Complete() || 
            (obstacleSequenceData.SpecificSequenceRequired(trackSectionSequence, trackSection) && !obstacleSequenceData.MatchesRequiredSequence(current, trackSectionSequence, trackSection) ||
            !WidthsMatch(trackSection, current)))))
        {
            return obstacleSequenceData.NextSequence(trackSectionSequence, trackSection, speed, difficulty);
        }
        else
        {
            return current;
        }
    }

    private bool WidthsMatch(TrackSection trackSection, ObstacleLayoutSequence obstacleLayoutSequence)
    {
        // Half-width sequences fit sections that start at half track width, and full-width
        // sequences fit sections that end at full width; a section going from half to full width
        // fits both.
        return ((obstacleLayoutSequence.HalfWidth && trackSection.StartWidth == TrackData.HalfTrackWidthInTiles) ||
                (!obstacleLayoutSequence.HalfWidth && trackSection.EndWidth == TrackData.TrackWidthInTiles));
    }

    private void PickAndStartLayout(TrackSection section, string layoutName, SpeedController speed, float sectionTraversalTime, float delay)
    {
        // The layout is started and tracked at once; Update removes it after Running turns false.
        ObstacleLayout layout = m_obstacleLayoutData.Pick(layoutName);
        layout.Begin(section, speed, sectionTraversalTime, delay);
        m_activeLayouts.Add(layout);
    }
}
