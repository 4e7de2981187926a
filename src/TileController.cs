/*
 * Owns three tile pools: rendered tiles, physics tiles with colliders, and physics tiles without
 * collisions. It hands tiles out and takes them back. Awake builds the pools from resource prefabs
 * under a shared root. Initialise must then supply the ExplosionController that both Explode calls
 * forward to, or those calls throw. Render tiles are placed at a locator with a material, physics
 * tiles take over an existing tile's pose and material, and Update advances every pool each frame.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class TileController : MonoBehaviour
{
	// These tile caches are the minimum size you can make them while ensuring the game works properly. You can look at max tiles in screen and double that amount to get the correct numbers for here.
	public const int 	RENDER_TILE_CACHE_SIZE 				= 2400;
	/// <summary>
	/// On lower-end devices 200 tiles move from the full physics pool to the collision-free one:
	/// 512 - 200 = 312 and 1536 + 200 = 1736, so both settings total 2048.
	/// </summary>
	public const int 	PHYSICS_TILE_CACHE_SIZE 			= 512;
	public const int 	SIMPLE_PHYSICS_TILE_CACHE_SIZE		= 1536;
	public const int 	LOW_PHYSICS_CACHE_MODIFIER			= 200;
	public const int 	PHYSICS_TILE_CACHE_SIZE_LOW			= 312;
	public const int 	SIMPLE_PHYSICS_TILE_CACHE_SIZE_LOW	= 1736;

    private ExplosionController 	m_explosionController				= null;
    private TileCache 				m_renderTileCache					= null;
    private TileCache 				m_physicsTileCache					= null;
    private TileCache 				m_simplePhysicsTileCache			= null;

    /////////////////////////////////
    #region MonoBehaviour Callbacks
    /////////////////////////////////
    private void Awake()
    {
        // The caches are built under the "TileCache" root, which is made only when none exists yet
        // (one may be left over from an edit-mode run).
        GameObject cache = GameObject.Find("TileCache");
        if (cache == null)
        {
            cache = new GameObject("TileCache");
        }
        m_renderTileCache = CreateRenderTileCache(cache);
        m_physicsTileCache = CreatePhysicsTileCache(cache);
        m_simplePhysicsTileCache = CreateSimplePhysicsTileCache(cache);
    }
    /////////////////////////////////
    #endregion
    /////////////////////////////////
    //////////////////////////////
    #region Initialisation
    //////////////////////////////
    public void Initialise(ExplosionController explosionController)
    {
        m_explosionController = explosionController;
    }

    /////////////////////////////////
    #endregion
    /////////////////////////////////
    /////////////////////////////////////
    #region Tile Cache Management
    /////////////////////////////////////
    public RenderTile AquireRenderTile(Locator defaultLocation, Vector3 defaultOffset, Material material, bool recycledTilesMaterialMatch = false, float minShownTime = TileCache.DONT_CARE)
    {
        // The tile is first put at the locator and shifted by defaultOffset. If a physics tile can
        // be reclaimed, first from the full pool and then from the simple one, the render tile
        // takes that tile's position and rotation instead.
        Tile tile = AquireRenderTile(defaultLocation, material);

        if (tile != null)
        {
            tile.transform.position += defaultOffset;

            // The material is passed as a filter only when recycledTilesMaterialMatch is set;
            // otherwise null is passed.
            Tile other = m_physicsTileCache.Release(minShownTime, recycledTilesMaterialMatch ? material : null);
            
			if (other == null)
			{
				other = m_simplePhysicsTileCache.Release(minShownTime, recycledTilesMaterialMatch ? material : null);
			}
            
			if (other != null) 
			{
                tile.MatchPositionRotationTo(other);
            }
        }

        return tile as RenderTile;
    }


    public RenderTile AquireRenderTile(Locator location, Material material)
    {
        Tile tile = m_renderTileCache.Aquire();

        if (tile != null)
        {
            location.Locate(tile.gameObject);
            tile.GetComponent<Renderer>().sharedMaterial = material;
        }

        // The as cast yields null if the cache gives no tile or gives one that is not a
        // RenderTile.
        return tile as RenderTile;
    }

    
	public Tile AquirePhysicsTile(Tile toReplace, Material material)
	{
		// Full physics tiles are used while any are free. After that the simple pool is tried, and
		// a null result is passed back unchanged.
		Tile physicsTile = m_physicsTileCache.NumFree > 0 ? m_physicsTileCache.Aquire() : m_simplePhysicsTileCache.Aquire();
        if (physicsTile != null)
        {
            physicsTile.MatchPositionRotationTo(toReplace);
            physicsTile.GetComponent<Renderer>().sharedMaterial = toReplace.GetComponent<Renderer>().sharedMaterial;
        }

        return physicsTile;
    }

    public void Explode(List<Tile> tiles, Transform centre, float propogationSpeed, float power, bool simpleDirection = true)
    {
        // Needs Initialise to have run first, because m_explosionController is null until then.
        m_explosionController.Explode(tiles, centre, propogationSpeed, power, simpleDirection, this);
    }

    public void Explode(List<Locator> locations, Material material, Transform centre, float propogationSpeed, float power, bool simpleDirection = true)
    {
        m_explosionController.Explode(locations, material, centre, propogationSpeed, power, simpleDirection, this);
    }
    
    public void Release(List<Tile> tiles)
    {
        foreach (Tile tile in tiles) 
        {
            Release(tile);
        }
    }
    
    public void Release(Tile tile)
    {
        if (tile != null) 
        {
            // The tile is offered to all three pools, so callers need not track which pool it came
            // from; null tiles are skipped.
            m_renderTileCache.Release(tile);
            m_physicsTileCache.Release(tile);
            m_simplePhysicsTileCache.Release(tile);
        }
    }
	#endregion
	

    //////////////////////////////////
    #region TileCache Construction
    //////////////////////////////////
    private TileCache CreateRenderTileCache(GameObject cacheRoot)
    {
        GameObject trackTile = Resources.Load("TrackTile") as GameObject;
        GameObject tileGameObject = Instantiate(trackTile);
        tileGameObject.name = "RenderTile";
        // The render template has its collider removed, so render tiles take no part in
        // collisions.
        DestroyImmediate(tileGameObject.GetComponent<Collider>());

        RenderTile tileToCache = tileGameObject.AddComponent<RenderTile>();
        
        TileCache cache = new TileCache(tileToCache, cacheRoot, RENDER_TILE_CACHE_SIZE);
        
        // The template copy is needed only while the cache is built and is destroyed right after;
        // the true argument allows destroying assets.
        DestroyImmediate(tileToCache.gameObject, true);

        // This disables the renderer on the loaded resource itself, not on the destroyed copy.
        trackTile.GetComponent<Renderer>().enabled = false;
        
        return cache;
    }
    
    private TileCache CreatePhysicsTileCache(GameObject cacheRoot)
    {
        GameObject obstacleTile = Resources.Load("ObstacleTile") as GameObject;
        GameObject tileGameObject = Instantiate(obstacleTile);
        tileGameObject.name = "PhysicsTile";

		PhysicsTile tileToCache = tileGameObject.AddComponent<PhysicsTile>();

		// The device class picks between the normal and _LOW sizes, for example 312 instead of 512
		// on lower-end devices.
		int cacheSize = EquivalentDevice.DeviceIsWorseThan (EquivalentDevice.DEVICE.IPHONE5) ? PHYSICS_TILE_CACHE_SIZE_LOW : PHYSICS_TILE_CACHE_SIZE;
		TileCache cache = new TileCache(tileToCache, cacheRoot, cacheSize);

        DestroyImmediate(tileGameObject);

        return cache;
    }

    private TileCache CreateSimplePhysicsTileCache(GameObject cacheRoot)
    {
        GameObject obstacleTile = Resources.Load("ObstacleTile") as GameObject;
        GameObject tileGameObject = Instantiate(obstacleTile);
        // Removing the collider and switching off detectCollisions leaves these tiles moving by
        // Rigidbody without touching anything.
        DestroyImmediate(tileGameObject.GetComponent<Collider>());
		tileGameObject.GetComponent<Rigidbody>().detectCollisions = false;
        tileGameObject.name = "SimplePhysicsTile";

        SimplePhysicsTile tileToCache = tileGameObject.AddComponent<SimplePhysicsTile>();

		int cacheSize = EquivalentDevice.DeviceIsWorseThan (EquivalentDevice.DEVICE.IPHONE5) ? SIMPLE_PHYSICS_TILE_CACHE_SIZE_LOW : SIMPLE_PHYSICS_TILE_CACHE_SIZE;
        TileCache cache = new TileCache(tileToCache, cacheRoot, cacheSize);
		DestroyImmediate(tileGameObject);
		
        return cache;
    }

    /////////////////////////////////
    #endregion
    /////////////////////////////////
    #region Updates

    private void Update()
    {
        // Each pool is advanced by the frame's deltaTime. Because of ExecuteInEditMode this also
        // runs in the editor.
        m_renderTileCache.Update(Time.deltaTime);
        m_physicsTileCache.Update(Time.deltaTime);
        m_simplePhysicsTileCache.Update(Time.deltaTime);
    }

    /////////////////////////////////
    #endregion
    /////////////////////////////////
}
