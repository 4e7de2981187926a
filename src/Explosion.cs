using System.Collections.Generic;
using UnityEngine;

/** 
 * @file Explosion.cs
 * @brief One explosion, made by one ExplosionController.Explode call: its tiles go off as the explosion front reaches them
 */
public class Explosion {

    ///< The point the explosion spreads out from, taken when the explosion starts
	private Vector3 		m_centre;

    ///< The power used to throw the tiles, determines their speed
	private float 			m_power;

    ///< Determines whether not to add any randomness to the explosion direction
	private bool 			m_simpleDirection;

    ///< The time since the explosion started
	private float 			m_time;

    ///< The entries waiting for the explosion front, nearest the centre first
	private List<ExplosionEntry> m_waiting = new List<ExplosionEntry>();

    ///< The entries whose tiles have been thrown and may still be flying
	private List<ExplosionEntry> m_exploded = new List<ExplosionEntry>();

    /** 
     * @brief Constructor, makes an entry for every tile, so the caller may clear or reuse its list straight after
     * @param[in] tiles The tiles to explode (null entries are skipped)
     * @param[in] tileController Reference to TileController managing the tiles
     * @param[in] centre The point the explosion spreads out from
     * @param[in] propogationSpeed The speed the explosion front moves out from the centre
     * @param[in] power The power used to throw the tiles
     * @param[in] simpleDirection Determines whether not to add any randomness to the explosion direction
     */
	public Explosion(List<Tile> tiles, TileController tileController, Vector3 centre, float propogationSpeed, float power, bool simpleDirection) {
		m_centre = centre;
		m_power = power;
		m_simpleDirection = simpleDirection;

		foreach(Tile tile in tiles) {
			if(tile != null) {
				// The tile flies away from the centre and goes off when the front reaches it, e.g.
				// 20 units out at a speed of 40 gives a delay of 0.5 s.
				Vector3 direction = tile.transform.position - m_centre;
				float delay = propogationSpeed > 0.0f ? direction.magnitude / propogationSpeed : 0.0f;
				m_waiting.Add(new ExplosionEntry(tileController, tile, direction, delay));
			}
		}

		// Sorted by delay, so the entries due are always at the front.
		m_waiting.Sort((a, b) => a.Delay.CompareTo(b.Delay));
	}

    /** 
     * @brief Getter for whether every tile has gone off
     * @return True when no entry is waiting for its delay
     */
	public bool AllExploded {
		get { return m_waiting.Count == 0; }
	}

    /** 
     * @brief Getter for whether nothing is left to do or to clear
     * @return True when no entry is waiting and no thrown tile is held
     */
	public bool Finished {
		get { return m_waiting.Count == 0 && m_exploded.Count == 0; }
	}

    /** 
     * @brief Sets off the entries whose delay has passed
     * @param[in] delta The delta time of the frame
     * @param[in] clearOffscreenCamera When not null, entries out of this camera's view are released instead of thrown
     */
	public void Update(float delta, Camera clearOffscreenCamera) {
		m_time += delta;

		int due = 0;
		while(due < m_waiting.Count && m_waiting[due].Delay <= m_time) {
			Explode(m_waiting[due], clearOffscreenCamera);
			++due;
		}
		m_waiting.RemoveRange(0, due);
	}

    /** 
     * @brief Sets off every waiting entry now, whatever its delay
     * @param[in] clearOffscreenCamera When not null, entries out of this camera's view are released instead of thrown
     */
	public void ExplodeAllNow(Camera clearOffscreenCamera) {
		foreach(ExplosionEntry entry in m_waiting) {
			Explode(entry, clearOffscreenCamera);
		}
		m_waiting.Clear();
	}

    /** 
     * @brief Releases the thrown tiles that are still flying out of the camera's view, then forgets every thrown tile
     * @param[in] camera The camera whose view is kept (null releases every flying tile)
     */
	public void ClearUnAquiredExplodedTiles(Camera camera) {
		foreach(ExplosionEntry entry in m_exploded) {
			// A tile the track has taken back was released by it and is hidden, so only shown
			// tiles are still flying; those on screen are left for the track to take back.
			Tile tile = entry.ExplodingTile;
			if(tile != null && tile.Shown() && (camera == null || ExplosionController.OffScreen(camera, tile.transform.position))) {
				entry.ReleaseTile();
			}
		}
		m_exploded.Clear();
	}

    /** 
     * @brief Throws one entry's tile, or releases it when it cannot be seen
     * @param[in] entry The entry going off
     * @param[in] clearOffscreenCamera When not null, the entry is released if out of this camera's view
     */
	private void Explode(ExplosionEntry entry, Camera clearOffscreenCamera) {
		if(!entry.ExplodingTile.Shown()) {
			// The tile was handed back to its pool while waiting (a hidden obstacle), so it is no
			// longer this entry's to throw or release.
			return;
		}
		if(clearOffscreenCamera != null && ExplosionController.OffScreen(clearOffscreenCamera, entry.ExplodingTile.transform.position)) {
			// Nobody would see it fly, so the pools are spared a physics tile.
			entry.ReleaseTile();
		}
		else {
			entry.Explode(m_power, m_simpleDirection);
			m_exploded.Add(entry);
		}
	}
}
