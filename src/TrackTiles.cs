/*
 * Animates a track piece's tiles flying into their locators one after another, then replaces them
 * with a single combined mesh. Setup finds the combined mesh and tile root children, Initialise
 * stores the controller and tile material and resets, and the public MoveTilesIn starts the
 * animation either at once or after a delay that Update counts down. While moving in, Update
 * acquires a render tile from the TileController for a randomly chosen remaining locator at each
 * interval, scaled by the speed controller; once the total move-in time passes it stops and calls
 * ShowOptimisedMesh, which releases the tiles and enables the combined mesh. Explode breaks up
 * whichever form is showing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackTiles : MonoBehaviour
{
	[SerializeField] private List<Locator> m_tileLocations;
	[SerializeField] private GameObject m_combinedMesh;
	[SerializeField] private GameObject m_tileRoot;

	private List<Tile> m_tiles = new List<Tile>();
	private List<Locator> m_notStarted = new List<Locator>();
	private TileController m_tileController;
	private Material m_tileMaterial;
	private float m_tileDelayTime;
	private float m_tileMoveTime;
	private float m_nextTileStartTime;
	private SpeedController m_speed;
	private float m_moveInTime;
	private float m_moveInTimer;
	private float m_movingInDelayTimer;
	private bool m_tileMaterialMatch;
	private bool m_movingIn;
	private bool m_stopped;

	public bool MovingIn { get { return m_movingIn; } }
	public int NumObstacleLocations { get { return m_tileLocations.Count; } }

	public void Setup(List<Locator> tileLocators)
	{
		m_tileLocations = tileLocators;
		m_combinedMesh = gameObject.FindChild("TrackOptimised", false);
		m_tileRoot = gameObject.FindChild("Track", false);
	}

	public Locator ObstacleLocation(int tileIdx)
	{
		return m_tileLocations[tileIdx];
	}

	/// <summary>
	/// True if the first live tile is rendering or the combined mesh is enabled.
	/// </summary>
	public bool Visible { get { return (m_tiles.Count > 0 && m_tiles[0].GetComponent<Renderer>().enabled) || m_combinedMesh.GetComponent<Renderer>().enabled; } }

	private void Awake()
	{
		// Starts stopped so Update does nothing until a move-in begins.
		m_stopped = true;
	}

	public void Initialise (GameObject tileTemplate, TileController tileController)
	{
		m_tileController = tileController;
		m_tileMaterial = tileTemplate.GetComponent<Renderer>().sharedMaterial;

		ResetGame();
	}

	private void Update()
	{
		if (!m_stopped)
		{
			// m_speed is only set by the public MoveTilesIn, which is also what first clears
			// m_stopped.
			var moveTime = Time.deltaTime * m_speed.UpToSpeedFactor;
			if (m_movingIn)
			{
				m_nextTileStartTime -= moveTime;

				// Several tiles can start in one long frame, each told how late it is; with a 0.1
				// delay and a 0.25 frame, tiles start at offsets 0.15 and 0.05 and the next start
				// is 0.05 away.
				while (m_nextTileStartTime <= 0f)
				{
					MoveTileIn(-m_nextTileStartTime, m_notStarted, m_tileController, m_tileMaterial, m_tileMaterialMatch);
					m_nextTileStartTime += m_tileDelayTime;
				}

				m_moveInTimer += moveTime;
				// Here m_moveInTime is the last tile's start time plus its move time, so every
				// tile has finished.
				if (m_moveInTimer >= m_moveInTime)
				{
					m_movingIn = false;
					m_stopped = true;
					ShowOptimisedMesh();
				}
			}
			else if (m_movingInDelayTimer > 0f)
			{
				m_movingInDelayTimer -= moveTime;
				if (m_movingInDelayTimer <= 0f)
				{
					// The stored delay-phase m_moveInTime is passed as the per-tile move time,
					// then recomputed inside.
					MoveTilesIn(m_moveInTime, m_tileMaterialMatch);
					m_movingInDelayTimer = 0f;
				}
			}
		}
	}

	public void StopMovement()
	{
		foreach (var tile in m_tiles)
			(tile as RenderTile).StopMovement();

		m_stopped = true;
	}

	public void Explode (Transform centre, float propogationSpeed, float power)
	{
		StopMovement();

		// When the combined mesh is showing there are no live tiles, so the controller explodes
		// fresh tiles at the locators; otherwise the live tiles go to the controller and the list
		// is cleared.
		if (m_combinedMesh.GetComponent<Renderer>().enabled)
		{
			SetCombinedMeshEnabled(false);
			m_tileController.Explode(m_tileLocations, m_tileMaterial, centre, propogationSpeed, power, true);
		}
		else
		{
			m_tileController.Explode(m_tiles, centre, propogationSpeed, power, true);
			m_tiles.Clear();
		}
	}

	public void MoveTilesIn(float moveInTime, float delayTime, bool tileMaterialMatch, SpeedController speed)
	{
		m_speed = speed;
		// A zero delay starts at once; otherwise Update counts the delay down with m_movingIn
		// false.
		if (delayTime == 0f)
		{
			MoveTilesIn(moveInTime, tileMaterialMatch);
		}
		else
		{
			m_movingIn = false;
			m_stopped = false;
			m_moveInTime = moveInTime;
			m_movingInDelayTimer = delayTime;
		}
	}

	private void MoveTilesIn(float moveInTime, bool tileMaterialMatch)
	{
		m_stopped = false;
		m_notStarted.Clear();
		m_notStarted.AddRange(m_tileLocations);
		m_tileMaterialMatch = tileMaterialMatch;

		var numTileLocations = m_tileLocations.Count;
		m_tileMoveTime = moveInTime;
		// Example: 10 locators and moveInTime 2 give a 0.2 delay between starts and 0.2 * 9 + 2 =
		// 3.8 seconds in total.
		m_tileDelayTime = moveInTime / numTileLocations;
		m_moveInTime = (m_tileDelayTime * (numTileLocations - 1)) + m_tileMoveTime;
		m_moveInTimer = 0f;
		m_movingIn = true;

		// The first tile starts immediately, the next one delay later.
		MoveTileIn(0f, m_notStarted, m_tileController, m_tileMaterial, m_tileMaterialMatch);
		m_nextTileStartTime = m_tileDelayTime;
	}

	public void ResetGame()
	{
		m_tiles.ForEach_REPLACEMENT(tile => m_tileController.Release(tile));
		m_tiles.Clear();
		SetCombinedMeshEnabled(false);
		m_stopped = true;
	}

	public void ShowOptimisedMesh()
	{
		m_tiles.ForEach_REPLACEMENT(tile => m_tileController.Release(tile));
		m_tiles.Clear();
		SetCombinedMeshEnabled(true);
	}

	public void HideAllTiles()
	{
		SetCombinedMeshEnabled(false);
		m_tiles.ForEach_REPLACEMENT(tile => tile.Hide());
	}

	private void SetCombinedMeshEnabled(bool enabled)
	{
		m_combinedMesh.GetComponent<Renderer>().enabled = enabled;
		m_combinedMesh.GetComponent<Collider>().enabled = enabled;
	}

	private void MoveTileIn(float startTimeOffset, List<Locator> availableTiles, TileController tileController, Material material, bool tileMaterialMatch)
	{
		// Both callers pass m_notStarted as availableTiles; a locator is consumed even when no
		// tile is acquired, leaving that spot empty.
		if (m_notStarted.Count > 0)
		{
			var startPos = (Camera.main.transform.forward + Camera.main.transform.up) * 20f;
			var location = ChooseTileLocator(availableTiles);
			var tile = m_tileController.AquireRenderTile(location, startPos, material, tileMaterialMatch);
			if (tile != null)
			{
				m_tiles.Add(tile);
				tile.MoveIn(location, m_tileMoveTime, startTimeOffset);
			}
		}
	}

	private Locator ChooseTileLocator(List<Locator> availableTiles)
	{
		// Raising a uniform value to the fourth power favours low indices: u = 0.5 gives 0.0625,
		// index 1 of 16, and about 84% of picks fall in the first half; the clamp covers u = 1.
		var uniformityFactor = Mathf.Pow(Random.Range(0f, 1f), 4f);
		var chosenIdx = Mathf.Clamp((int)(uniformityFactor * availableTiles.Count), 0, availableTiles.Count - 1);
		var chosenLocation = availableTiles[chosenIdx];
		availableTiles.Remove(chosenLocation);
		return chosenLocation;
	}
}
