/*
 * Pools a fixed number of tile instances under one root, all starting hidden in the free list.
 * Aquire shows the first free tile and moves it to the used list. Release hides a used tile and
 * puts it back under the root. Update advances shown timers for used tiles only.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileCache
{
	public const float DONT_CARE = -1;

	GameObject m_cacheRoot;
	List<Tile> m_free = new List<Tile>();
	List<Tile> m_used = new List<Tile>();

	public TileCache(Tile tileTemplate, GameObject cacheRoot, int cacheSize)
	{
		m_cacheRoot = cacheRoot;
		float height = 0.0f;

		for (int i=0; i<cacheSize; ++i)
		{
			GameObject tileObj = GameObject.Instantiate(tileTemplate.gameObject) as GameObject;
			tileObj.transform.parent = m_cacheRoot.transform;
			Tile tile = tileObj.GetComponent<Tile>();
			tile.Hide();
			m_free.Add(tile);

			// Each copy sits 0.001 higher than the one before, so no two cached tiles share a
			// height.
			tile.transform.position += new Vector3(0, height, 0);

			height += 0.001f;

		}
	}


	public int NumFree
	{
		get { return m_free.Count; }
	}

	public int NumUsed
	{
		get { return m_used.Count; }
	}

	public Tile Aquire()
	{
		Tile tile = null;

		if (m_free.Count > 0)
		{
			tile = m_free[0];
			m_free.Remove(tile);
			m_used.Add(tile);
			tile.Show();
		}
		else
		{
			DEBUG.ERROR("No tiles available");
		}

		return tile;
	}

	public Tile Release(float minShowTime, Material withMaterial)
	{
		Tile tile = null;

		if (m_used.Count > 0)
		{
			foreach (Tile usedTile in m_used)
			{
				// Picks the first used tile that passes both filters, where DONT_CARE skips the
				// time check and null skips the material check; returns null if none match.
				if (minShowTime == DONT_CARE || usedTile.ShownTime >= minShowTime)
				{
					if (withMaterial == null || usedTile.GetComponent<Renderer>().sharedMaterial == withMaterial)
					{
						tile = usedTile;
						break;
					}
				}
			}

			if (tile != null)
			{
				Release(tile);
			}
		}

		return tile;
	}

	public void Release(Tile tile)
	{
		if (m_used.Contains(tile))
		{
			m_used.Remove(tile);
			m_free.Add(tile);

			tile.Hide();
			tile.transform.parent = m_cacheRoot.transform;
		}
	}

	public bool Manages(Tile tile)
	{
		return m_used.Contains(tile) || m_free.Contains(tile);
	}

	public void Update(float deltaTime)
	{
		foreach (Tile tile in m_used)
		{
			tile.UpdateTile(deltaTime);
		}
	}

}
