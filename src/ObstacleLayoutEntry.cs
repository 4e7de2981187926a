/*
 * Places one named obstacle for a layout at run time. Begin stores the section and the speed
 * controller and arms a spawn countdown of sectionTime × unit delay + delay. UpdateEntry counts
 * that down, scaled by UpToSpeedFactor. When the countdown reaches zero, it acquires obstacles
 * from ObstaclesData: one for a single-track section, or one per side for a split section. Each
 * obstacle is started either static or moving between two tile locations. Spawned obstacles are
 * ticked on every update, and End hands them back to ObstaclesData and clears the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleLayoutEntry : MonoBehaviour
{
    public const int INVALID_INDEX = -1;

    private const float BEHIND_CAMERA_NOT_VISIBLE_DISTANCE = 2;

    /// <summary>
    /// Tile index where the obstacle starts. It defaults to INVALID_INDEX and is set before a run.
    /// </summary>
    [SerializeField] private int m_index = INVALID_INDEX;
    [SerializeField] private int m_transitionIndex = INVALID_INDEX;
    [SerializeField] private string m_obstacleName = string.Empty;
    /// <summary>
    /// Fraction of the section time to wait before spawning. The editor wrapper clamps it to 0..1.
    /// </summary>
    [SerializeField] private float m_unitDelay;

    private ObstaclesData m_obstaclesData;

	/// <summary>
	/// Obstacles acquired since the last End or ResetGame.
	/// </summary>
	private List<Obstacle> m_spawned = new List<Obstacle>();

    private TrackSection m_section;
    private SpeedController m_speed;
    private bool m_spawnTimerActive;
    private float m_spawnTimer;
    private float m_moveInTime;

    public int Index
    {
        get
        {
            return m_index;
        }
        set
        {
            m_index = value;
        }    
    }

    public int TransitionIndex
    {
        get
        {
            return m_transitionIndex;
        }
        set
        {
            m_transitionIndex = value;
        }
    }

    public string ObstacleName
    {
        get
        {
            return m_obstacleName;
        }
        set
        {
            m_obstacleName = value;
        }
    }

    public float UnitDelay
    {
        get
        {
            return m_unitDelay;
        }
        set
        {
            m_unitDelay = value;
        }
    }

    public List<Obstacle> Spawned
    {
        get
        {
            return m_spawned;
        }
    }

    public void Initialise(ObstaclesData obstaclesData)
    {
        m_obstaclesData = obstaclesData;
    }

    public void Begin(TrackSection section, SpeedController speed, float sectionTime, float delay)
    {
        m_section = section;
        m_speed = speed;

        m_spawnTimer = CalculateSpawnTime(sectionTime, delay);
        m_spawnTimerActive = true;
        // The section time is also the move-in time passed to each obstacle's Begin.
        m_moveInTime = sectionTime;
    }

    public void End() 
    {
        foreach(Obstacle obstacle in m_spawned) 
        {
            m_obstaclesData.ReleaseObstacle(obstacle);
        }

        ResetGame();
    }

    /// <summary>
    /// Only forgets the spawned obstacles. Unlike End, it does not release them to ObstaclesData.
    /// </summary>
    public void ResetGame()
    {
        m_spawned.Clear();
    }

    public void Explode(Transform centre, float propogationSpeed, float power)
    {
        foreach(Obstacle obstacle in m_spawned)
        {
            obstacle.Explode(centre, propogationSpeed, power, true);
        }   

        // Stops a pending spawn, so no obstacle appears after Explode. Obstacles already spawned
        // keep updating.
        m_spawnTimerActive = false;
    }

    public void UpdateEntry()
    {
        if (m_spawnTimerActive)
        {
            // The countdown runs at the speed controller's UpToSpeedFactor; a timer of 1.2 with a
            // factor of 0.5 takes 2.4 seconds to reach zero.
            m_spawnTimer -= Time.deltaTime * m_speed.UpToSpeedFactor;
            if (m_spawnTimer <= 0)
            {
                Spawn(m_obstaclesData, m_section, m_moveInTime, m_spawned, m_index, m_transitionIndex);
                // Cleared so that each Begin spawns at most once.
                m_spawnTimerActive = false;
            }
        }

        foreach(Obstacle obstacle in m_spawned)
        {
            // Obstacles advance by frame time scaled by TargetRelativeToBase, which is separate
            // from the countdown's factor.
            obstacle.UpdateObstacle(Time.deltaTime * m_speed.TargetRelativeToBase);
        }

    }

    private void Spawn(ObstaclesData obstacles, TrackSection section, float moveInTime, List<Obstacle> spawnList, int index, int transitionIndex)
    {
        // A split section gets two obstacles of the same name, left first and then right, both at
        // the same tile indices within their own half.
        if (section is SplitTrackSection)
        {
            SplitTrackSection splitSection = section as SplitTrackSection;
            Spawn(obstacles.AquireObstacle(m_obstacleName), splitSection, true, moveInTime, spawnList, index, transitionIndex);
            Spawn(obstacles.AquireObstacle(m_obstacleName), splitSection, false, moveInTime, spawnList, index, transitionIndex);
        }
        else
        {
            Spawn(obstacles.AquireObstacle(m_obstacleName), section as SingleTrackSection, moveInTime, spawnList, index, transitionIndex);
        }
    }

    private void Spawn(Obstacle obstacle, SingleTrackSection section, float moveInTime, List<Obstacle> spawnList, int index, int transitionIndex)
    {
        ObstacleBegin(obstacle, section.Tiles, moveInTime, index, transitionIndex);
        spawnList.Add(obstacle);
    }

    private void Spawn(Obstacle obstacle, SplitTrackSection section, bool leftSection, float moveInTime, List<Obstacle> spawnList, int index, int transitionIndex)
    {
        TrackTiles tiles = (leftSection) ? section.LeftTiles : section.RightTiles;
        ObstacleBegin(obstacle, tiles, moveInTime, index, transitionIndex);
        spawnList.Add(obstacle);
    }

    private void ObstacleBegin(Obstacle obstacle, TrackTiles tiles, float moveInTime, int index, int transitionIndex)
    {
        // INVALID_INDEX means a static obstacle; any other index makes it move to that tile.
        if (transitionIndex == INVALID_INDEX)
        {
            obstacle.Begin(moveInTime, tiles.ObstacleLocation(index));
        }
        else
        {
            obstacle.Begin(moveInTime, tiles.ObstacleLocation(index), tiles.ObstacleLocation(transitionIndex));
        }
    }

    public float CalculateSpawnTime(float sectionTime, float delay)
    {
        // For a section time of 2 s, a unit delay of 0.25 and a delay of 0.5, this gives 2 × 0.25
        // + 0.5 = 1.0 s.
        return ((sectionTime * m_unitDelay) + delay);
    }
}
