using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level of a tower ornament. Like TrackTiles it holds tile locators under its "Track" child and
/// a merged mesh on its "TrackOptimised" child: pooled tiles fly in to the locators, then the merged
/// mesh takes their place.
/// </summary>
public class TrackTowerLevel : MonoBehaviour
{
	[SerializeField] private List<Locator> m_tileLocations;
	[SerializeField] private GameObject m_combinedMesh;

	private List<Tile> m_tiles = new List<Tile>();
	private TileController m_tileController;
	private Material m_tileMaterial;
	private Vector3 m_moveOffset;
	private float m_moveTime;
	private float m_delayTimer;
	private float m_moveTimer;
	private bool m_waiting;
	private bool m_moving;

	public void Setup(List<Locator> tileLocators)
	{
		m_tileLocations = tileLocators;
		m_combinedMesh = gameObject.FindChild("TrackOptimised", false);
	}

	public void Initialise(GameObject tileTemplate, TileController tileController)
	{
		m_tileController = tileController;
		m_tileMaterial = tileTemplate.GetComponent<Renderer>().sharedMaterial;
	}

	/// <summary>
	/// After delay seconds every tile flies in from offset (world space) to its locator over moveTime
	/// seconds; the merged mesh then takes their place.
	/// </summary>
	public void MoveInFrom(Vector3 offset, float moveTime, float delay)
	{
		Hide();
		m_moveOffset = offset;
		m_moveTime = moveTime;
		m_delayTimer = delay;
		m_waiting = true;
	}

	private void Update()
	{
		// Timers run on scaled time, as the tile tweens do, so a pause holds both.
		if (m_waiting)
		{
			m_delayTimer -= Time.deltaTime;
			if (m_delayTimer <= 0f)
			{
				m_waiting = false;
				MoveTilesIn();
			}
		}
		else if (m_moving)
		{
			m_moveTimer += Time.deltaTime;
			if (m_moveTimer >= m_moveTime)
			{
				EndMovement();
			}
		}
	}

	private void MoveTilesIn()
	{
		foreach (var location in m_tileLocations)
		{
			// No recycling of flying debris here: tower tiles always come from the offset.
			var tile = m_tileController.AquireRenderTile(location, m_tileMaterial);
			if (tile != null)
			{
				tile.transform.position += m_moveOffset;
				tile.MoveIn(location, m_moveTime, 0f);
				m_tiles.Add(tile);
			}
		}

		m_moveTimer = 0f;
		m_moving = true;
	}

	/// <summary>
	/// A level not yet started stays hidden; tiles in flight are put in place at once and the merged
	/// mesh shown.
	/// </summary>
	public void EndMovement()
	{
		m_waiting = false;
		if (m_moving)
		{
			ShowMerged();
		}
	}

	public void Explode(Transform centre, float propogationSpeed, float power)
	{
		m_waiting = false;
		StopTiles();

		// As in TrackTiles: with the merged mesh shown there are no live tiles, so tiles are made
		// from the locator list for the explosion.
		if (m_combinedMesh.GetComponent<Renderer>().enabled)
		{
			m_combinedMesh.GetComponent<Renderer>().enabled = false;
			m_tileController.Explode(m_tileLocations, m_tileMaterial, centre, propogationSpeed, power, true);
		}
		else if (m_tiles.Count > 0)
		{
			m_tileController.Explode(m_tiles, centre, propogationSpeed, power, true);
			m_tiles.Clear();
		}
	}

	public void Hide()
	{
		m_waiting = false;
		ReleaseTiles();
		m_combinedMesh.GetComponent<Renderer>().enabled = false;
	}

	/// <summary>
	/// Pooled tiles are handed back and the merged mesh shows the level at rest.
	/// </summary>
	public void ShowMerged()
	{
		m_waiting = false;
		ReleaseTiles();
		m_combinedMesh.GetComponent<Renderer>().enabled = true;
	}

	private void ReleaseTiles()
	{
		// Tweens are finished first, so none moves a tile after it is back in the pool.
		StopTiles();
		m_tiles.ForEach(tile => m_tileController.Release(tile));
		m_tiles.Clear();
	}

	private void StopTiles()
	{
		m_tiles.ForEach(tile => (tile as RenderTile).StopMovement());
		m_moving = false;
	}
}
