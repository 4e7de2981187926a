using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An obstacle built from single tiles that animate in through transitions, then swap to one merged
/// mesh with its collider.
/// </summary>
public class Obstacle: MonoBehaviour
{
    /// <summary>
    /// These indices must match the order transitions are added in Initialise.
    /// </summary>
    private const int SPAWN_TRANSITION_IDX = 0;
    private const int MOVE_TRANSITION_IDX = 1;

    [SerializeField]
    private List<Locator> m_tileLocations = new List<Locator>();
    [SerializeField]
    private GameObject m_merged = null;

    private List<Tile> m_tiles = new List<Tile>();
    private List<ObstacleTransition> m_transitions = new List<ObstacleTransition>();

    private TileController m_tileController = null;
    private Material m_standardObstacleMaterial = null;
    private int m_currentTransition = 0;
    private float m_moveDelay = 0;
    private bool m_exploded = false;

    public void Setup(List<GameObject> tiles, GameObject mergedMesh)
    {
        // Save tile locations.
        foreach(var tile in tiles)
            m_tileLocations.Add(new Locator(tile));

        // Save merged mesh.
        m_merged = mergedMesh;
    }

    public List<Tile> Tiles
    {
        get
        {
            return m_tiles;
        }
    }

    public List<Locator> TileLocations
    {
        get
        {
            return m_tileLocations;
        }
    }

    public bool Exploded
    {
        get
        {
            return m_exploded;
        }
    }

    public void Initialise(TileController tileController, Material standardMaterial, Material transitionMaterial)
    {
        m_tileController = tileController;
        m_standardObstacleMaterial = standardMaterial;

        // Setup the transitions. NOTE: Order is important - indices are defined and refered to above.
        m_transitions.Add(new ObstacleSpawnTransition(this, OnTransitionFinished));
        m_transitions.Add(new ObstacleMoveTransition(this, standardMaterial, transitionMaterial, OnTransitionFinished));

        // Starts hidden; the merged mesh's renderer and collider stay off until the transitions
        // finish.
        Hide();
    }

    public Tile AddTile(Locator locator, Vector3 offset)
    {
        // Aquire a tile. If we get one, add it to the list.
        Tile tile = m_tileController.AquireRenderTile(locator, offset, m_standardObstacleMaterial, true, UnityEngine.Random.Range(0.5f, 1.5f));

        if (tile != null)
            m_tiles.Add(tile);

        return tile;
    }

    public void Begin(float moveTime, Locator locator)
    {
        // Position it.
        PositionObstacle(locator);

        // Begin the spawn animation.
        (m_transitions[SPAWN_TRANSITION_IDX] as ObstacleSpawnTransition).Reset(moveTime);
        m_transitions[SPAWN_TRANSITION_IDX].Begin(0);
        m_currentTransition = SPAWN_TRANSITION_IDX;
        m_exploded = false;
    }

    public void Begin(float moveTime, Locator locator, Locator transitionLocator)
    {
        // Start the normal spawn...
        Begin(moveTime, locator);

        // Start the movement transition.
        m_moveDelay = moveTime * 0.4f;
        (m_transitions[MOVE_TRANSITION_IDX] as ObstacleMoveTransition).Reset(moveTime * 0.6f, transitionLocator);
    }

    public void PositionObstacle(Locator locator)
    {
        locator.Locate(gameObject);
    }

    public void EditorForceShow()
    {
        m_tiles = gameObject.GetComponentsInChildren<Tile>().ToList<Tile>();
    }

    public void Hide()
    {
        KillMove();
        ReleaseTiles();
        HideMerged();
    }

    private void ReleaseTiles()
    {
        m_tiles.ForEach(tile => m_tileController.Release(tile));
        m_tiles.Clear();
    }

    private void KillMove()
    {
        // Every tile here is assumed to be a RenderTile; any other type makes the cast null and
        // this throws. A copy is walked: completing the last tile's move can finish the transition,
        // which releases the tiles.
        m_tiles.ToList().ForEach(tile => (tile as RenderTile).StopMovement());

        // While spawning the side coverings, we also need to kill that tween.
        foreach (var transition in m_transitions)
            transition.Stop();
    }

    public void Explode(Transform centre, float propogationSpeed, float power, bool simpleDirection)
    {      
        // Guards against exploding twice while tiles or the merged mesh are already flying.
        if(!m_exploded)
        {
            m_exploded = true; 
            KillMove();

            // If we have tiles, we're in early spawn...
            if(m_tiles.Count > 0)
            {
                m_tileController.Explode(m_tiles, centre, propogationSpeed, power, simpleDirection);
            }
            else
            {
                // Fling! But because we don't have any now, we have to create it and record it.
                HideMerged();
                // Once merged, no tiles remain, so new ones are made at the saved locations and
                // flung.
                m_tileController.Explode(m_tileLocations, m_standardObstacleMaterial, centre, propogationSpeed, power, simpleDirection);
            }
        }
    }

    public void UpdateObstacle(float deltaTime)
    {
        // Update all transitions.
        foreach (var transition in m_transitions)
            transition.UpdateTransition(deltaTime);
    }

    private void OnTransitionFinished()
    {
        // A transition ending after an explosion must not re-show the merged mesh.
        if(!m_exploded)
        {
            // If we're in the middle of a transition, and there's another one, and it's enabled, we move on. Otherwise we finish.
            if ((++m_currentTransition) < m_transitions.Count && (m_transitions[m_currentTransition] as ObstacleMoveTransition).Enabled)
            {
                m_transitions[m_currentTransition].Begin(m_moveDelay);
            }
            else
            {
                // Tiles are returned before the merged mesh takes over, so the two are never shown
                // together.
                ReleaseTiles();
                ShowMerged();
            }
        }
    }

    private void ShowMerged()
    {
        m_merged.GetComponent<Renderer>().enabled = true;
        m_merged.GetComponent<Collider>().enabled = true;
    }

    private void HideMerged()
    {
        m_merged.GetComponent<Renderer>().enabled = false;
        m_merged.GetComponent<Collider>().enabled = false;
    }
}
