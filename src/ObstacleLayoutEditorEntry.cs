/*
 * Editor-side wrapper around the ObstacleLayoutEntry and Obstacle on the same game object, used to
 * place an obstacle on an editor track section and preview its move. SetUp creates or reuses the
 * entry, fills in its index, transition index, name and unit delay, initialises the obstacle with
 * a tile material and positions it on the section. On Start it forces the obstacle visible, builds
 * a glowing copy of its material and starts a preview move to the transition tile. That move is
 * re-armed through a timer and advanced in Update. Setting Index repositions the obstacle at once,
 * while a new TransitionIndex only takes effect on the next restart.
 */
using UnityEngine;

public class ObstacleLayoutEditorEntry : MonoBehaviour 
{
    private const float TRANSTION_TEST_TIME = 1.5f;
    private const float RESTART_DELAY = 4.5f;

    /// <summary>
    /// Section whose Location(index) gives obstacle positions. It is serialised and is also set by
    /// SetUp.
    /// </summary>
    [SerializeField] private EditorTrackSection m_section;
    /// <summary>
    /// Null until RestartTransition runs with a valid transition index. Transitioning and Update
    /// both test it.
    /// </summary>
    private ObstacleMoveTransition m_moveTransition;
    private Material m_standardMaterial;
    private Material m_transitionMaterial;
    private Timer m_transitionRestartTimer;

    /// <summary>
    /// Fetched with GetComponent on every access, so it is null until CreateEntry has added the
    /// component.
    /// </summary>
    public ObstacleLayoutEntry Entry
    {
        get
        {
            return gameObject.GetComponent<ObstacleLayoutEntry>();
        }
    }

    public Obstacle Obstacle
    {
        get
        {
            return gameObject.GetComponent<Obstacle>();
        }
    }

    public int Index 
    {
        get
        {
            return Entry.Index;
        }
        set
        {
            Entry.Index = value;
            RepositionObstacle();
        }
    }

    public int TransitionIndex
    {
        get
        {
            return Entry.TransitionIndex;
        }
        set
        {
            Entry.TransitionIndex = value;
        }
    }

    public string ObstacleName
    {
        get
        {
            return Entry.ObstacleName;
        }
        set
        {
            Entry.ObstacleName = value;
        }
    }

    public float UnitDelay
    {
        get
        {
            return Entry.UnitDelay;
        }
        set
        {
            // Clamps the value to 0..1: 1.3 becomes 1 and -0.2 becomes 0. SetUp writes to the
            // entry directly and skips this clamp.
            Entry.UnitDelay = Mathf.Clamp01(value);
        }
    }

    public bool Transitioning
    {
        get
        {
            return (m_moveTransition != null);
        }
    }

    public EditorTrackSection Section
    {
        get
        {
            return m_section;
        }
    }

    private void Start()
    {
        Obstacle.EditorForceShow();

        m_transitionRestartTimer = gameObject.AddComponent<Timer>();

        // Needs a child named Merged that has a Renderer. The transition material is a copy, so
        // setting its _Glow to 0.2 leaves the shared material unchanged.
        m_standardMaterial = gameObject.FindChild("Merged", false).GetComponent<Renderer>().sharedMaterial;
        m_transitionMaterial = new Material(m_standardMaterial);
        m_transitionMaterial.SetFloat("_Glow", 0.2f);

        RestartTransition();

        m_section.Show();
    }

    public void RestartTransition()
    {
        // Without a transition index, nothing starts and no timer is armed, so the obstacle stays
        // at its Index tile.
        if (TransitionIndex != ObstacleLayoutEntry.INVALID_INDEX)
        {
            // Passes this method itself to the timer along with RESTART_DELAY. It then snaps the
            // obstacle back to its start tile before building a fresh transition.
            m_transitionRestartTimer.Reset(RESTART_DELAY, false, true, RestartTransition);
            m_transitionRestartTimer.StartTimer();

            RepositionObstacle();

            m_moveTransition = new ObstacleMoveTransition(Obstacle, m_standardMaterial, m_transitionMaterial, null); 

            Locator to = m_section.Location(TransitionIndex);
            m_moveTransition.Reset(TRANSTION_TEST_TIME, to);
            // The start time uses CalculateSpawnTime with zero delay: with a unit delay of 0.5 it
            // is 1.5 × 0.5 + 0 = 0.75.
            m_moveTransition.Begin(Entry.CalculateSpawnTime(TRANSTION_TEST_TIME, 0));
        }
    }

    public void SetUp(string obstacleName, EditorTrackSection section, Tile tile, GameObject obstacleTile, TileController tileController)
    {
        // Spreads rows evenly from 0 to 1: on a track 11 tiles long, a tile in row 5 gets (1/10) ×
        // 5 = 0.5.
        float unitDelay = (1.0f/(TrackData.TrackLengthInTiles - 1)) * section.RowIndexOf(tile);
        // An obstacle placed this way starts with no transition.
        SetUp(section, section.IndexOf(tile), ObstacleLayoutEntry.INVALID_INDEX, obstacleName, unitDelay, obstacleTile, tileController);
    }

    public void SetUp(EditorTrackSection section, int index, int transitionIndex, string obstacleName, float unitdelay, 
                        GameObject obstacleTile, TileController tileController)
    {
        ObstacleLayoutEntry entry = CreateEntry();
        entry.Index = index;
        entry.TransitionIndex = transitionIndex;
        entry.ObstacleName = obstacleName;
        entry.UnitDelay = unitdelay;

        m_section = section;

        Obstacle.Initialise(tileController, obstacleTile.GetComponent<Renderer>().sharedMaterial, null);
        RepositionObstacle();

        // After positioning, adds one tile with zero offset at each of the obstacle's tile
        // locations.
        foreach (Locator location in Obstacle.TileLocations)
        {
            Obstacle.AddTile(location, Vector3.zero);
        }

    }

    void Update()
    {
        if (m_moveTransition != null)
        {
            m_moveTransition.UpdateTransition(Time.deltaTime);
        }
    }

    public void AddTransition(int targetTileIndex)
    {
        TransitionIndex = targetTileIndex;
    }    

    public void DrawTransition()
    {
        if (Entry.TransitionIndex != ObstacleLayoutEntry.INVALID_INDEX)
        {
            Locator fromLocator = m_section.Location(Entry.TransitionIndex);
            Vector3 from = Obstacle.transform.position;
            Vector3 to = (fromLocator.ParentTransform.position + fromLocator.LocalPosition);
            Vector3 direction =  to - from;
        }
    }

    /// <summary>
    /// Moves the obstacle to the transition tile. RepositionObstacle or the next restart puts it
    /// back at its Index tile.
    /// </summary>
    public void PositionAtTransitionTarget()
    {
        if (Entry.TransitionIndex != ObstacleLayoutEntry.INVALID_INDEX)
        {
            PositionObstacle(Obstacle, m_section, TransitionIndex);
        }
    }

    /// <summary>
    /// Reuses an existing entry, so repeated SetUp calls keep a single component.
    /// </summary>
    private ObstacleLayoutEntry CreateEntry()
    {
        ObstacleLayoutEntry entry = gameObject.GetComponent<ObstacleLayoutEntry>();
        if (entry == null)
        {
            entry = gameObject.AddComponent<ObstacleLayoutEntry>();
        }

        return entry;
    }

    public void RepositionObstacle()
    {
        Obstacle.PositionObstacle(m_section.Location(Entry.Index));
    }

    private void PositionObstacle(Obstacle obstacle, EditorTrackSection section, int tileIndex)
    {
        obstacle.PositionObstacle(section.Location(tileIndex));
    }
}
