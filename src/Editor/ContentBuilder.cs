using System.Collections.Generic;
using UnityEngine;
using UnityEditor;

/// <summary>
/// Builds every prefab and material the game loads from Resources, through the game's own Setup
/// methods: the tiles, the track sections, the section sequences (with the tower ornament), the
/// obstacles, the obstacle layouts (laid out with the layout editor's entries) and the layout
/// sequences, the loading sprites, the analytics placeholder and the skies. Everything is saved
/// under Assets/Resources and the scene-side build objects are destroyed again. Art is a blank
/// placeholder: a material is a name and the properties the code sets.
/// </summary>
public static class ContentBuilder
{
	private const string RESOURCES_PATH = "Assets/Resources/";
	private const string SECTIONS_PATH = "TrackSections/";
	private const string SEQUENCES_PATH = "TrackSectionSequences/";
	private const string OBSTACLES_PATH = "Obstacles/";
	private const string LAYOUTS_PATH = "ObstacleLayouts/";
	private const string LAYOUT_SEQUENCES_PATH = "ObstacleLayoutSequences/";

	private const string TILES_LAYER = "Tiles";
	private const string UI_LAYER = "UI";

	private const string FULL = "Full";
	private const string HALF_LEFT = "HalfLeft";
	private const string HALF_RIGHT = "HalfRight";
	private const string SPLIT = "Split";
	private const string JOIN = "Join";

	private const string BASE = "BaseObstacle";
	private const string TALL = "TallObstacle";
	private const string BRIDGE_LEFT = "BridgeLeftObstacle";
	private const string BRIDGE_RIGHT = "BridgeRightObstacle";
	private const string EMPTY = "Empty";

	/// <summary>
	/// The edge of a tile; the track tile's box collider gives TrackData the tile width from it.
	/// </summary>
	private const float TILE_SIZE = 1.0f;
	/// <summary>
	/// How far each half lane moves out sideways over a split (and back in over a join), so the
	/// two lanes run with a gap of twice this between them.
	/// </summary>
	private const float SPLIT_SPREAD = 2.2f;
	private const float MAX_SPEED = 40.0f;
	/// <summary>
	/// Above the highest level difficulty (3), so only Rush's lead-in picks "Straight", by name.
	/// </summary>
	private const int STRAIGHT_DIFFICULTY = 4;
	private const int TOWER_LEVELS = 5;
	private const float TOWER_SIDE_DISTANCE = 12.0f;

	private static Material m_trackMaterial;
	private static Material m_obstacleMaterial;
	private static float m_sectionLength;
	private static Dictionary<string, TrackSection> m_sections;

	/// <summary>
	/// Spacing of neighbouring tiles: a tile and one separation gap.
	/// </summary>
	private static float TilePitch { get { return TILE_SIZE * (1.0f + TrackData.TileSeparationProportion); } }

	public static void BuildAll()
	{
		BuildMaterials();
		BuildTiles();
		BuildObstacles();
		BuildSections();
		BuildSequences();
		BuildLayouts();
		BuildLayoutSequences();
		BuildLoadingSprites();

		var analytics = new GameObject("Analytics");
		SavePrefab(analytics, "MainScenePrefabs/Analytics");
	}

	/// <summary>
	/// Lays the named layout's entries on their section in the current scene, as the layout editor
	/// shows them: each entry's preview (ObstacleLayoutEditorEntry) replays its move every few seconds.
	/// </summary>
	public static void OpenLayoutPreview(string layoutName)
	{
		var template = Resources.Load(LAYOUTS_PATH + layoutName) as GameObject;
		if (template == null)
		{
			Debug.LogError("ContentBuilder::OpenLayoutPreview - no obstacle layout " + layoutName);
			return;
		}

		ObstacleLayout layout = template.GetComponent<ObstacleLayout>();
		TileController tileController = new GameObject("TileController").AddComponent<TileController>();
		EditorTrackSection section = OpenEditorSection(layout.HalfWidth ? HALF_LEFT : FULL);
		var obstacleTile = Resources.Load("ObstacleTile") as GameObject;
		// The entries show the section when they start; an empty layout shows it here.
		section.Show();

		foreach (ObstacleLayoutEntry entry in layout.Entries)
		{
			ObstacleLayoutEditorEntry editorEntry = CreateEditorEntry(entry.ObstacleName);
			editorEntry.SetUp(section, entry.Index, entry.TransitionIndex, entry.ObstacleName, entry.UnitDelay, obstacleTile, tileController);
		}
	}

	/////////////////////////////////
	#region Materials and tiles
	/////////////////////////////////
	private static void BuildMaterials()
	{
		m_trackMaterial = CreateMaterial("Track");
		m_obstacleMaterial = CreateMaterial("Obstacle");
		m_obstacleMaterial.SetFloat("_Glow", ObstaclesData.DEFAULT_GLOW_AMOUNT);

		AssetDatabase.CreateAsset(CreateMaterial("Sky"), RESOURCES_PATH + "Sky/Sky.mat");
		AssetDatabase.CreateAsset(CreateMaterial("SkyCompressed"), RESOURCES_PATH + "Sky/SkyCompressed.mat");
	}

	/// <summary>
	/// A blank material, white through the "_Tint" the colour controllers set.
	/// </summary>
	private static Material CreateMaterial(string name)
	{
		var material = new Material(Shader.Find("Unlit/Color"));
		material.name = name;
		material.SetColor("_Tint", Color.white);
		return material;
	}

	private static void BuildTiles()
	{
		// Track tiles are render tiles; obstacle tiles are the physics tiles that fly at explosions.
		GameObject trackTile = SavePrefab(CreateTile("TrackTile", m_trackMaterial), "TrackTile");
		GameObject obstacleTile = CreateTile("ObstacleTile", m_obstacleMaterial);
		obstacleTile.AddComponent<Rigidbody>();
		SavePrefab(obstacleTile, "ObstacleTile");

		m_sectionLength = TrackData.CalculateTrackSectionLength(trackTile);
	}

	private static GameObject CreateTile(string name, Material material)
	{
		var tile = new GameObject(name);
		tile.layer = LayerMask.NameToLayer(TILES_LAYER);
		tile.AddComponent<BoxCollider>().size = new Vector3(TILE_SIZE, TILE_SIZE, TILE_SIZE);
		tile.AddComponent<MeshRenderer>().sharedMaterial = material;
		return tile;
	}

	/// <summary>
	/// One merged renderer standing in for a group of tiles, with a box collider round them when
	/// solid. It stays on the default layer, where flying tiles (layer "Tiles") strike it.
	/// </summary>
	private static GameObject CreateMerged(GameObject parent, string name, Material material, Vector3 centre, Vector3 size, bool solid)
	{
		GameObject merged = CreateChild(parent, name);
		merged.AddComponent<MeshRenderer>().sharedMaterial = material;
		if (solid)
		{
			var box = merged.AddComponent<BoxCollider>();
			box.center = centre;
			box.size = size;
		}
		else
		{
			merged.transform.localPosition = centre;
		}
		return merged;
	}

	/// <summary>
	/// The length a row of tiles covers, from the outer edge of the first to that of the last.
	/// </summary>
	private static float Span(int tiles)
	{
		return tiles * TILE_SIZE + (tiles - 1) * TILE_SIZE * TrackData.TileSeparationProportion;
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	/////////////////////////////////
	#region Track sections
	/////////////////////////////////
	private static void BuildSections()
	{
		m_sections = new Dictionary<string, TrackSection>();
		BuildSingleSection(FULL, TrackData.TrackWidthInTiles, FULL);
		// Two half sections of the same shape, one for each side of a split route, so each side
		// has its own pool of instances.
		BuildSingleSection(HALF_LEFT, TrackData.HalfTrackWidthInTiles, HALF_RIGHT);
		BuildSingleSection(HALF_RIGHT, TrackData.HalfTrackWidthInTiles, HALF_LEFT);
		BuildSplitSection(SPLIT, false);
		BuildSplitSection(JOIN, true);
	}

	private static void BuildSingleSection(string name, int width, string mirrorName)
	{
		var section = new GameObject(name);
		var tiles = new List<Locator>();
		CurvySpline spline = BuildLane(section, width, 0.0f, 0.0f, tiles);
		section.AddComponent<SingleTrackSection>().Setup(width, spline, tiles, m_sectionLength, mirrorName, false);
		m_sections.Add(name, SavePrefab(section, SECTIONS_PATH + name).GetComponent<TrackSection>());
	}

	/// <summary>
	/// Two half lanes that part from the two halves of a full section's start, or, converging,
	/// meet at the two halves of its end. Each branch holds its own spline, "Track" and
	/// "TrackOptimised".
	/// </summary>
	private static void BuildSplitSection(string name, bool converging)
	{
		int full = TrackData.TrackWidthInTiles;
		int half = TrackData.HalfTrackWidthInTiles;
		// The centre of each half of a full section, then moved out by the spread.
		float inner = (full - half) * TilePitch / 2.0f;
		float outer = inner + SPLIT_SPREAD;
		float startX = converging ? outer : inner;
		float endX = converging ? inner : outer;

		var section = new GameObject(name);
		var leftTiles = new List<Locator>();
		var rightTiles = new List<Locator>();
		CurvySpline left = BuildLane(CreateChild(section, "Left"), half, -startX, -endX, leftTiles);
		CurvySpline right = BuildLane(CreateChild(section, "Right"), half, startX, endX, rightTiles);
		section.AddComponent<SplitTrackSection>().Setup(converging ? half : full, converging ? full : half, left, right, leftTiles, rightTiles, m_sectionLength, name);
		m_sections.Add(name, SavePrefab(section, SECTIONS_PATH + name).GetComponent<TrackSection>());
	}

	/// <summary>
	/// One lane of tiles under parent: its "Spline" of TrackData.NumControlPoints control points
	/// from the section's start to its end, the "Track" that parents one locator a tile (row by
	/// row, left to right) and the "TrackOptimised" merged renderer and collider. The lane's
	/// centre moves from startX to endX in an S-bend, straight at both ends.
	/// </summary>
	private static CurvySpline BuildLane(GameObject parent, int width, float startX, float endX, List<Locator> tiles)
	{
		GameObject track = CreateChild(parent, "Track");
		for (int row = 0; row < TrackData.TrackLengthInTiles; ++row)
		{
			float along = (row + 0.5f) * TilePitch / m_sectionLength;
			Vector3 centre = LanePoint(startX, endX, along);
			Quaternion rotation = LaneRotation(startX, endX, along);
			for (int column = 0; column < width; ++column)
			{
				// Tiles lie with their top face on the spline.
				Vector3 offset = new Vector3((column - (width - 1) / 2.0f) * TilePitch, -TILE_SIZE / 2.0f, 0.0f);
				tiles.Add(new Locator(centre + rotation * offset, rotation, track.transform));
			}
		}

		Vector3 mergedCentre = new Vector3((startX + endX) / 2.0f, -TILE_SIZE / 2.0f, m_sectionLength / 2.0f);
		Vector3 mergedSize = new Vector3(Span(width) + Mathf.Abs(endX - startX), TILE_SIZE, Span(TrackData.TrackLengthInTiles));
		CreateMerged(parent, "TrackOptimised", m_trackMaterial, mergedCentre, mergedSize, true);

		CurvySpline spline = CreateChild(parent, "Spline").AddComponent<CurvySpline>();
		for (int point = 0; point < TrackData.NumControlPoints; ++point)
		{
			float along = point / (float)(TrackData.NumControlPoints - 1);
			CurvySplineSegment controlPoint = spline.Add();
			controlPoint.transform.localPosition = LanePoint(startX, endX, along);
			controlPoint.transform.localRotation = LaneRotation(startX, endX, along);
		}
		spline.RefreshImmediately();
		return spline;
	}

	/// <summary>
	/// The lane's centre at a proportion along the section (smoothstep from startX to endX).
	/// </summary>
	private static Vector3 LanePoint(float startX, float endX, float along)
	{
		float blend = along * along * (3.0f - 2.0f * along);
		return new Vector3(startX + (endX - startX) * blend, 0.0f, along * m_sectionLength);
	}

	/// <summary>
	/// The lane's heading at a proportion along the section: turned along the S-bend, straight at
	/// both ends so the next section continues it.
	/// </summary>
	private static Quaternion LaneRotation(float startX, float endX, float along)
	{
		float slope = (endX - startX) * 6.0f * along * (1.0f - along) / m_sectionLength;
		return Quaternion.Euler(new Vector3(0.0f, Mathf.Atan(slope) * Mathf.Rad2Deg, 0.0f));
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	/////////////////////////////////
	#region Track section sequences
	/////////////////////////////////
	private static void BuildSequences()
	{
		// The specials: the opening with its tower, the gates and Rush's lead-in.
		BuildSequence("First", 0, 0, true, FULL, FULL, FULL, FULL);
		BuildSequence("InterLevel", 0, 0, false, FULL, FULL);
		BuildSequence("InterLevelRush", 0, 0, false, FULL, FULL);
		BuildSequence("Straight", STRAIGHT_DIFFICULTY, 0, false, FULL);

		// Four one-section sequences at difficulty 0: at most two sequences are still running or
		// excluded when the next is chosen, so two are always left at every length and difficulty.
		BuildSequence("Run1A", 0, 0, false, FULL);
		BuildSequence("Run1B", 0, 0, false, FULL);
		BuildSequence("Run1C", 0, 0, false, FULL);
		BuildSequence("Run1D", 0, 0, false, FULL);
		BuildSequence("Run2A", 0, 0, false, FULL, FULL);
		BuildSequence("Run2B", 0, 0, false, FULL, FULL);
		BuildSequence("Run3", 0, 0, false, FULL, FULL, FULL);
		BuildSequence("Run4", 1, 0, false, FULL, FULL, FULL, FULL);
		BuildSequence("Run6", 3, 0, false, FULL, FULL, FULL, FULL, FULL, FULL);

		// Split routes: a split and a join count two sections each, and every half lane one.
		BuildSequence("Fork4", 1, 2, false, SPLIT, JOIN);
		BuildSequence("Fork5", 2, 3, false, SPLIT, JOIN);
		BuildSequence("Fork6", 2, 2, false, FULL, SPLIT, JOIN, FULL);
		BuildSequence("Fork7", 3, 3, false, FULL, SPLIT, JOIN, FULL);
	}

	/// <summary>
	/// A sequence of the named sections; lanes is the number of half lanes on each side of its
	/// split route (0 without one).
	/// </summary>
	private static void BuildSequence(string name, int difficulty, int lanes, bool tower, params string[] sectionNames)
	{
		var sections = new List<TrackSection>();
		var leftSections = new List<TrackSection>();
		var rightSections = new List<TrackSection>();
		foreach (string sectionName in sectionNames)
		{
			sections.Add(m_sections[sectionName]);
		}
		for (int lane = 0; lane < lanes; ++lane)
		{
			leftSections.Add(m_sections[HALF_LEFT]);
			rightSections.Add(m_sections[HALF_RIGHT]);
		}

		var ornaments = new List<GameObject>();
		if (tower)
		{
			ornaments.Add(BuildTower());
		}

		var sequence = new GameObject(name);
		sequence.AddComponent<TrackSectionSequence>().Setup(sections, leftSections, rightSections, ornaments, PlaceTower, MAX_SPEED, difficulty);
		SavePrefab(sequence, SEQUENCES_PATH + name);
	}

	/// <summary>
	/// The tower ornament: levels of tiles stacked one on another, each with its tile locators
	/// under "Track" and its merged renderer and collider "TrackOptimised".
	/// </summary>
	private static GameObject BuildTower()
	{
		var tower = new GameObject("Tower");
		tower.AddComponent<TrackTower>();
		for (int level = 0; level < TOWER_LEVELS; ++level)
		{
			GameObject towerLevel = CreateChild(tower, "Level" + level);
			GameObject track = CreateChild(towerLevel, "Track");
			var tiles = new List<Locator>();
			for (int x = -1; x <= 1; ++x)
			{
				for (int z = -1; z <= 1; ++z)
				{
					tiles.Add(new Locator(new Vector3(x * TilePitch, (level + 0.5f) * TilePitch, z * TilePitch), Quaternion.identity, track.transform));
				}
			}
			// The tower is scenery: its merged mesh has no collider.
			CreateMerged(towerLevel, "TrackOptimised", m_trackMaterial, new Vector3(0.0f, (level + 0.5f) * TilePitch, 0.0f), Vector3.zero, false);
			towerLevel.AddComponent<TrackTowerLevel>().Setup(tiles);
		}
		return tower;
	}

	/// <summary>
	/// TrackTower.SetupFunction: stands the tower beside the track, halfway along the sequence.
	/// </summary>
	private static void PlaceTower(GameObject tower, List<TrackSection> sequenceSections, List<TrackSection> leftSections, List<TrackSection> rightSections)
	{
		TrackTower trackTower = tower.GetComponent<TrackTower>();
		trackTower.PropAlongSequence = sequenceSections.Count / 2.0f;
		tower.transform.localPosition = new Vector3(-TOWER_SIDE_DISTANCE, 0.0f, trackTower.PropAlongSequence * m_sectionLength);
		tower.transform.localRotation = Quaternion.identity;
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	/////////////////////////////////
	#region Obstacles
	/////////////////////////////////
	private static void BuildObstacles()
	{
		BuildObstacle(BASE, 1, 2, 1);
		BuildObstacle(TALL, 1, 4, 1);
		// A bridge blocks half the track: from its tile four across, to the right or to the left.
		BuildObstacle(BRIDGE_LEFT, 4, 2, 1);
		BuildObstacle(BRIDGE_RIGHT, 4, 2, -1);
	}

	/// <summary>
	/// An obstacle of columns x levels tiles standing on its track tile, with the "Merged" mesh
	/// whose collider reaches above the player's box (1 above the track).
	/// </summary>
	private static void BuildObstacle(string name, int columns, int levels, int direction)
	{
		var obstacle = new GameObject(name);
		var tiles = new List<GameObject>();
		for (int level = 0; level < levels; ++level)
		{
			for (int column = 0; column < columns; ++column)
			{
				GameObject tile = CreateChild(obstacle, "Tile" + tiles.Count);
				tile.transform.localPosition = new Vector3(direction * column * TilePitch, (level + 1) * TilePitch, 0.0f);
				tiles.Add(tile);
			}
		}

		// The obstacle stands at its track tile's centre, half a tile below the track.
		float bottom = TilePitch - TILE_SIZE / 2.0f;
		Vector3 size = new Vector3(Span(columns), Span(levels), TILE_SIZE);
		Vector3 centre = new Vector3(direction * (columns - 1) * TilePitch / 2.0f, bottom + size.y / 2.0f, 0.0f);
		GameObject merged = CreateMerged(obstacle, "Merged", m_obstacleMaterial, centre, size, true);

		obstacle.AddComponent<Obstacle>().Setup(tiles, merged);
		// The locators keep the tiles' places; the tiles themselves are merged away.
		foreach (GameObject tile in tiles)
		{
			Object.DestroyImmediate(tile);
		}
		SavePrefab(obstacle, OBSTACLES_PATH + name);
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	/////////////////////////////////
	#region Obstacle layouts
	/////////////////////////////////
	/// <summary>
	/// Each layout is laid out in the layout editor on a full or a half section: an obstacle is
	/// given as "row,column", optionally ",ObstacleName" (a base obstacle otherwise) and
	/// "&gt;column" for a moving obstacle's target along its row.
	/// </summary>
	private static void BuildLayouts()
	{
		TileController tileController = new GameObject("TileController").AddComponent<TileController>();
		var obstacleTile = Resources.Load("ObstacleTile") as GameObject;
		EditorTrackSection full = OpenEditorSection(FULL);
		EditorTrackSection half = OpenEditorSection(HALF_LEFT);

		BuildLayout(full, tileController, obstacleTile, EMPTY);
		BuildLayout(full, tileController, obstacleTile, "FullCentre", "12,3", "12,4");
		BuildLayout(full, tileController, obstacleTile, "FullEdges", "8,0", "8,1", "16,6", "16,7");
		BuildLayout(full, tileController, obstacleTile, "FullWallLeft", "12,0", "12,1", "12,2", "12,3", "12,4");
		BuildLayout(full, tileController, obstacleTile, "FullWallRight", "12,3", "12,4", "12,5", "12,6", "12,7");
		BuildLayout(full, tileController, obstacleTile, "FullSlalom", "6,0", "6,1", "6,2", "6,3", "18,4", "18,5", "18,6", "18,7");
		BuildLayout(full, tileController, obstacleTile, "FullMover", "4,7", "12,1>6", "20,0");
		BuildLayout(full, tileController, obstacleTile, "FullTall", "6,0", "6,7", "14,3," + TALL);
		BuildLayout(full, tileController, obstacleTile, "FullBridges", "8,0," + BRIDGE_LEFT, "18,7," + BRIDGE_RIGHT);

		BuildLayout(half, tileController, obstacleTile, "HalfLeftPair", "10,0", "10,1");
		BuildLayout(half, tileController, obstacleTile, "HalfRightPair", "10,2", "10,3");
		BuildLayout(half, tileController, obstacleTile, "HalfCentre", "12,1", "12,2");
		BuildLayout(half, tileController, obstacleTile, "HalfZigzag", "6,0", "6,1", "18,2", "18,3");
		BuildLayout(half, tileController, obstacleTile, "HalfMover", "12,0>3");

		Object.DestroyImmediate(full.gameObject);
		Object.DestroyImmediate(half.gameObject);
		Object.DestroyImmediate(tileController.gameObject);
		Object.DestroyImmediate(GameObject.Find("TileCache"));
	}

	/// <summary>
	/// An instance of the section as the layout editor shows it, with its own pickable tiles.
	/// </summary>
	private static EditorTrackSection OpenEditorSection(string sectionName)
	{
		var section = Object.Instantiate(Resources.Load(SECTIONS_PATH + sectionName)) as GameObject;
		return EditorTrackSection.Create(section.GetComponent<SingleTrackSection>(), Resources.Load("TrackTile") as GameObject);
	}

	private static ObstacleLayoutEditorEntry CreateEditorEntry(string obstacleName)
	{
		var obstacle = Object.Instantiate(Resources.Load(OBSTACLES_PATH + obstacleName)) as GameObject;
		return obstacle.AddComponent<ObstacleLayoutEditorEntry>();
	}

	private static void BuildLayout(EditorTrackSection section, TileController tileController, GameObject obstacleTile, string name, params string[] obstacles)
	{
		var entries = new List<ObstacleLayoutEntry>();
		foreach (string obstacle in obstacles)
		{
			string[] move = obstacle.Split('>');
			string[] fields = move[0].Split(',');
			int row = int.Parse(fields[0]);
			string obstacleName = (fields.Length > 2) ? fields[2] : BASE;

			// The editor places the obstacle on the picked tile and works out its delay from the
			// tile's row.
			ObstacleLayoutEditorEntry editorEntry = CreateEditorEntry(obstacleName);
			GameObject tile = section.gameObject.FindChild("Track", false).FindChild(row.ToString("D3") + int.Parse(fields[1]).ToString("D3"), false);
			editorEntry.SetUp(obstacleName, section, tile.GetComponent<Tile>(), obstacleTile, tileController);
			if (move.Length > 1)
			{
				editorEntry.AddTransition(row * section.Width + int.Parse(move[1]));
			}

			// The saved layout keeps only the entry data the game reads, not the preview.
			ObstacleLayoutEntry entry = new GameObject("Entry" + entries.Count).AddComponent<ObstacleLayoutEntry>();
			entry.Index = editorEntry.Index;
			entry.TransitionIndex = editorEntry.TransitionIndex;
			entry.ObstacleName = editorEntry.ObstacleName;
			entry.UnitDelay = editorEntry.UnitDelay;
			entries.Add(entry);

			editorEntry.Obstacle.Hide();
			Object.DestroyImmediate(editorEntry.gameObject);
		}

		var layout = new GameObject(name);
		layout.AddComponent<ObstacleLayout>().Setup(entries, section.Width == TrackData.HalfTrackWidthInTiles);
		SavePrefab(layout, LAYOUTS_PATH + name);
	}

	private static void BuildLayoutSequences()
	{
		// The opening, the gates and Rush's lead-in carry no obstacles.
		BuildLayoutSequence(EMPTY, false, 0, new string[] { "First", "InterLevel", "InterLevelRush", "Straight" }, EMPTY);

		// The easiest leaves the middle lanes, where a run starts, open.
		BuildLayoutSequence("FullEasy", false, 0, null, "FullEdges", EMPTY, "FullEdges");
		BuildLayoutSequence("FullWalls", false, 1, null, "FullWallLeft", "FullCentre", "FullWallRight");
		BuildLayoutSequence("FullMedium", false, 1, null, "FullSlalom", "FullEdges", "FullMover");
		// The tall and the bridge obstacles have small pools: each comes at most once in three
		// sections.
		BuildLayoutSequence("FullHard", false, 2, null, "FullTall", "FullWallLeft", "FullSlalom");
		BuildLayoutSequence("FullBridges", false, 3, null, "FullBridges", "FullWallRight", "FullMover");

		BuildLayoutSequence("HalfEasy", true, 0, null, "HalfLeftPair", "HalfRightPair");
		BuildLayoutSequence("HalfMedium", true, 1, null, "HalfCentre", "HalfZigzag");
		BuildLayoutSequence("HalfHard", true, 2, null, "HalfMover", "HalfZigzag", "HalfLeftPair");
		BuildLayoutSequence("HalfMovers", true, 3, null, "HalfMover", "HalfRightPair", "HalfMover", "HalfCentre");
	}

	/// <summary>
	/// A layout sequence of the named layouts; one tied to track sequences is used only, and
	/// always, on them.
	/// </summary>
	private static void BuildLayoutSequence(string name, bool halfWidth, int difficulty, string[] trackSequences, params string[] layouts)
	{
		var sequence = new GameObject(name);
		var editorEntries = new List<ObstacleLayoutSequenceEditorEntry>();
		foreach (string layout in layouts)
		{
			ObstacleLayoutSequenceEditorEntry editorEntry = CreateChild(sequence, layout).AddComponent<ObstacleLayoutSequenceEditorEntry>();
			editorEntry.LayoutName = layout;
			editorEntries.Add(editorEntry);
		}

		sequence.AddComponent<ObstacleLayoutSequence>().Setup(editorEntries, new List<string>(trackSequences ?? new string[0]), new List<string>(), halfWidth, false, MAX_SPEED, difficulty);
		// Only the names are kept; the editor entries stay out of the saved sequence.
		foreach (ObstacleLayoutSequenceEditorEntry editorEntry in editorEntries)
		{
			Object.DestroyImmediate(editorEntry.gameObject);
		}
		SavePrefab(sequence, LAYOUT_SEQUENCES_PATH + name);
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	/////////////////////////////////
	#region Loading screen
	/////////////////////////////////
	private static void BuildLoadingSprites()
	{
		SavePrefab(CreateSprite(null, "Popcorn256"), "UI/Popcorn256");

		var loading = new GameObject("Loading");
		loading.layer = LayerMask.NameToLayer(UI_LAYER);
		CreateSprite(loading, "Back");
		CreateSprite(loading, "Bar");
		SavePrefab(loading, "UI/Loading");
	}

	private static GameObject CreateSprite(GameObject parent, string name)
	{
		GameObject sprite = (parent != null) ? CreateChild(parent, name) : new GameObject(name);
		sprite.layer = LayerMask.NameToLayer(UI_LAYER);
		sprite.AddComponent<SpriteRenderer>().color = Color.white;
		return sprite;
	}
	/////////////////////////////////
	#endregion
	/////////////////////////////////

	private static GameObject CreateChild(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		return child;
	}

	/// <summary>
	/// Saves the object as a prefab under Resources and takes the build object out of the scene.
	/// </summary>
	private static GameObject SavePrefab(GameObject go, string resourcePath)
	{
		GameObject prefab = PrefabUtility.CreatePrefab(RESOURCES_PATH + resourcePath + ".prefab", go);
		Object.DestroyImmediate(go);
		return prefab;
	}
}
