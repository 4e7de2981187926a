using System.Collections.Generic;
using UnityEngine;

/** 
 * @file ExplosionController.cs
 * @brief Runs the explosions of track, obstacle and tower tiles: each Explode call starts one Explosion
 */
public class ExplosionController : MonoBehaviour {

    ///< A tile further than this behind the camera cannot be seen
	public const float BEHIND_CAMERA_NOT_VISIBLE_DISTANCE = 2.0f;

    ///< How far outside the viewport (in viewport units) a tile in front of the camera may be and still be partly seen
	public const float VIEWPORT_MARGIN = 0.1f;

    ///< The explosions still running or holding thrown tiles
	private List<Explosion> m_explosions = new List<Explosion>();

    ///< Whether entries out of view are released instead of thrown
	private bool m_clearOffscreenEntries = true;

    /** 
     * @brief Getter/setter for whether entries out of view are released instead of thrown, saving physics tiles
     * @return Whether off screen entries are cleared
     */
	public bool ClearOffscreenEntries {
		get { return m_clearOffscreenEntries; }
		set { m_clearOffscreenEntries = value; }
	}

    /** 
     * @brief Getter for whether every tile of every explosion has gone off
     * @return True when no tile is waiting to explode
     */
	public bool AllExploded {
		get {
			foreach(Explosion explosion in m_explosions) {
				if(!explosion.AllExploded) {
					return false;
				}
			}
			return true;
		}
	}

    /** 
     * @brief Explodes the given tiles out from the centre
     * @param[in] tiles The tiles to explode, read at once so the caller may clear the list straight after
     * @param[in] centre The transform the explosion spreads out from
     * @param[in] propogationSpeed The speed the explosion front moves out from the centre
     * @param[in] power The power used to throw the tiles
     * @param[in] simpleDirection Determines whether not to add any randomness to the explosion direction
     * @param[in] tileController Reference to TileController managing the tiles
     */
	public void Explode(List<Tile> tiles, Transform centre, float propogationSpeed, float power, bool simpleDirection, TileController tileController) {
		m_explosions.Add(new Explosion(tiles, tileController, centre.position, propogationSpeed, power, simpleDirection));
	}

    /** 
     * @brief Explodes tiles made at the given locations (for merged meshes, which have no tiles of their own)
     * @param[in] locations The locations to make tiles at
     * @param[in] material The material of the tiles
     * @param[in] centre The transform the explosion spreads out from
     * @param[in] propogationSpeed The speed the explosion front moves out from the centre
     * @param[in] power The power used to throw the tiles
     * @param[in] simpleDirection Determines whether not to add any randomness to the explosion direction
     * @param[in] tileController Reference to TileController managing the tiles
     */
	public void Explode(List<Locator> locations, Material material, Transform centre, float propogationSpeed, float power, bool simpleDirection, TileController tileController) {
		List<Tile> tiles = new List<Tile>(locations.Count);
		foreach(Locator location in locations) {
			// The render pool may be empty, in which case that location goes without a tile.
			Tile tile = tileController.AquireRenderTile(location, material);
			if(tile != null) {
				tiles.Add(tile);
			}
		}
		Explode(tiles, centre, propogationSpeed, power, simpleDirection, tileController);
	}

    /** 
     * @brief Sets off every tile still waiting for its delay now
     */
	public void ForceExplodeAllNotExplodedNow() {
		Camera camera = OffscreenCamera();
		foreach(Explosion explosion in m_explosions) {
			explosion.ExplodeAllNow(camera);
		}
		m_explosions.RemoveAll(explosion => explosion.Finished);
	}

    /** 
     * @brief Releases the thrown tiles not taken back by the track that are out of the camera's view; those on screen are left flying
     * @param[in] camera The camera whose view is kept
     */
	public void ClearUnAquiredExplodedTiles(Camera camera) {
		foreach(Explosion explosion in m_explosions) {
			explosion.ClearUnAquiredExplodedTiles(camera);
		}
		m_explosions.RemoveAll(explosion => explosion.Finished);
	}

    /** 
     * @brief Queries whether a point cannot be seen by the camera
     * @param[in] camera The camera
     * @param[in] position The world position
     * @return True when the point is more than BEHIND_CAMERA_NOT_VISIBLE_DISTANCE behind the camera, or in front of it but outside the viewport and its margin
     */
	public static bool OffScreen(Camera camera, Vector3 position) {
		Vector3 viewport = camera.WorldToViewportPoint(position);

		// Behind the camera the x and y of the viewport point mean nothing, so only the distance counts.
		if(viewport.z < 0.0f) {
			return viewport.z < -BEHIND_CAMERA_NOT_VISIBLE_DISTANCE;
		}
		return viewport.x < -VIEWPORT_MARGIN || viewport.x > 1.0f + VIEWPORT_MARGIN || viewport.y < -VIEWPORT_MARGIN || viewport.y > 1.0f + VIEWPORT_MARGIN;
	}

    /** 
     * @brief Updates the explosions
     */
	private void Update() {
		Camera camera = OffscreenCamera();

		// Indexed, because an explosion started during the frame (a physics tile hitting an
		// obstacle) may be added to the list.
		for(int i = 0; i < m_explosions.Count; ++i) {
			m_explosions[i].Update(Time.deltaTime, camera);
		}
		m_explosions.RemoveAll(explosion => explosion.Finished);
	}

    /** 
     * @brief Gives the camera used to clear off screen entries
     * @return The main camera while off screen entries are cleared, else null
     */
	private Camera OffscreenCamera() {
		return m_clearOffscreenEntries ? Camera.main : null;
	}
}
