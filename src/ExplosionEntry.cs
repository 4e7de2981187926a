using UnityEngine;

/** 
 * @file ExplosionEntry.cs
 * @brief Individual record of a tile held by ExplosionController
 */
public class ExplosionEntry {

    ///< Reference to TileController managing the exploding tile
	private TileController	m_tileController;

    ///< The tile that is exploding
	private Tile 			m_explodingTile;

    ///< The parent explosion entry, that is the tile closest to the centre that caused this tile to explode
	private Explosion 		m_parent;

    ///< The delay between the parent tile exploding and this one exploding
	private float 			m_delay;

    ///< The direction that this tile should travel once exploding
	private Vector3 		m_explosionDirection = Vector3.zero;
	
    /** 
     * @brief Constructor
     * @param[in] tileController Reference to TileController managing the exploding tile
     * @param[in] explodingTile The tile that is exploding
     * @param[in] explosionDirection The direction that this tile should travel once exploding
     * @param[in] delay The delay between the parent tile exploding and this one exploding
     */
	public ExplosionEntry(TileController tileController, Tile explodingTile, Vector3 explosionDirection, float delay) { 
		m_tileController = tileController;
		m_explodingTile = explodingTile;
		m_explosionDirection = explosionDirection;
		m_delay = delay;
	}
	
    /** 
     * @brief Getter for the exploding Tile
     * @return The exploding Tile
     */
	public Tile ExplodingTile {
		get { return m_explodingTile; }
	}

    /** 
     * @brief Getter for the exploding delay
     * @return The explosion delay, the time between the parent tile explosion and this one
     */
	public float Delay {
		get { return m_delay; }
	}

    /** 
     * @brief Caused this tile to explode (if visible)
     * @param[in] power The power used to throw this tile, determines the speed
     * @param[in] simpleDirection Determines whether not to add any randomness to the explosion direction
     */
	public void Explode(float power, bool simpleDirection) {
		// The same random sample sets both the direction jitter and the off-centre point where
		// force is applied, so spin and deflection stay correlated.
		Vector2 random = Random.insideUnitCircle;

		// The static tile is released before a physics tile is acquired; the physics tile is built
		// from the old one's transform and shared material, so both calls use the same tile
		// reference.
		m_tileController.Release(m_explodingTile);
		m_explodingTile = m_tileController.AquirePhysicsTile(m_explodingTile, m_explodingTile.GetComponent<Renderer>().sharedMaterial);
		// Acquisition can return null, in which case the tile is already released and no force is
		// applied.
		if(m_explodingTile != null) {
			var forceVector = DetermineForceVector(m_explodingTile.transform, random, power, simpleDirection);

			// The force point is offset by up to 10 units from the tile centre, so the tile spins
			// as it flies.
			m_explodingTile.GetComponent<Rigidbody>().AddForceAtPosition(forceVector, m_explodingTile.transform.position + new Vector3(random.x, random.y, random.y) *10.0f);
		} 
	}

    /** 
     * @brief Releases the exploding tile so it can be added back to the TileController pool
     */
	public void ReleaseTile() {
		// After Explode this releases the physics tile, because Explode replaced the stored
		// reference.
		m_tileController.Release(m_explodingTile);
	}

    /** 
     * @brief Determines the force vector for the exploding tile's rigidbody
     * @param[in] explosionTransform The transform of the exploding tile
     * @param[in] random The random offset used to vary the direction
     * @param[in] power The power used to throw the tile
     * @param[in] simpleDirection Determines whether not to add any randomness to the explosion direction
     * @return The force vector to be used
     */
	private Vector3 DetermineForceVector(Transform explosionTransform, Vector2 random, float power, bool simpleDirection) {
		// Removes the component along the tile's up axis, so a direction of (0,1,1) on a tile
		// facing up becomes (0,0,1) and the tile slides outwards along its own plane.
		Vector3 forceVector = m_explosionDirection - Vector3.Dot(m_explosionDirection, explosionTransform.up) * explosionTransform.up; // flatten out so explodes on the tile level more

		if(simpleDirection == false) {
			
			// Yaw jitter is within ±30 degrees around the tile's up axis.
			forceVector = Quaternion.AngleAxis(random.x *30.0f, explosionTransform.up) * forceVector;
			// The pitch is always non-negative before the sign flip, so random.y of ±0.5 gives -10
			// degrees about the tile's right axis in both cases.
			forceVector = Quaternion.AngleAxis(-Mathf.Abs(random.y) *20.0f, explosionTransform.right) * forceVector;
		}

		// Normalising makes power the exact force magnitude, whatever the length of the given
		// direction; a direction parallel to the tile's up flattens to zero and gives no force.
		return forceVector.normalized *power;
	}
}
