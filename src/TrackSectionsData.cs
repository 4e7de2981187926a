/*
 * Loads track section prefabs and keeps a pool of instantiated sections per prefab name, handing
 * out free ones on request. Initialise must come first: it measures the track tile template, loads
 * all sequence templates, collects every section name their entries use and loads only those
 * prefabs, then makes a tile instance without its collider and fills the pools. MatchSection
 * returns the first free instance and grows the pool when none is free; the split overload builds
 * an AggregateTrackSection from a split section plus one left and one right route section.
 * TrackSectionSequencesData reads the sequence templates from here and adds pool instances through
 * AddDuplicateSection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrackSectionsData : MonoBehaviour
{
	private const int NUM_SPLIT_DUPLICATE_INSTANCES = 0;
	/// <summary>
	/// Extra instances beyond the first: standard single sections get 2 and single sections ending
	/// at half track width get 3; split sections get none because only SingleTrackSection is given
	/// a count.
	/// </summary>
	private const int NUM_STANDARD_DUPLICATE_INSTANCES = 2;
	private const int NUM_HALF_DUPLICATE_INSTANCES = 3;

	private TileController m_tileController;

    private GameObject m_trackTile;
    private Dictionary<string, UnityEngine.Object> m_trackSectionTemplates;
    /// <summary>
    /// Pools per prefab name; element 0 is always the first instance created, which IsSplitSection
    /// and IsGapSection use to represent the name.
    /// </summary>
    private Dictionary<string, List<TrackSection>> m_trackSections;
    private Object[] m_trackSectionSequenceTemplates;
    private GameObject m_sectionsParent;

    private float m_trackSectionWidth;
    private float m_trackSectionLength;

    public float TrackSectionWidth { get { return m_trackSectionWidth; } }
    public float TrackSectionLength { get { return m_trackSectionLength; } }
    public GameObject Tile { get { return m_trackTile; } }
    public Object[] TrackSectionSequenceTemplates { get { return m_trackSectionSequenceTemplates; } }

    public void Initialise(TileController tileController)
    {
		m_tileController = tileController;

		var trackTileTemplate = Resources.Load("TrackTile") as GameObject;

        m_trackSectionWidth = TrackData.CalculateTrackSectionWidth(trackTileTemplate);
        m_trackSectionLength = TrackData.CalculateTrackSectionLength(trackTileTemplate);

        m_trackSectionSequenceTemplates = Resources.LoadAll("TrackSectionSequences");
		var usedSectionNames = ExtractUsedSectionNames(m_trackSectionSequenceTemplates);
        m_trackSectionTemplates = LoadSectionTemplates(usedSectionNames);
        
        m_trackTile = GameObject.Instantiate(trackTileTemplate);
        // DestroyImmediate removes the collider at once, before LoadSections hands this tile to
        // every section's Initialise.
        GameObject.DestroyImmediate(m_trackTile.GetComponent<Collider>());
        
        m_sectionsParent = new GameObject("TrackSections");
        m_trackSections = LoadSections(m_sectionsParent, m_trackSectionTemplates, m_trackTile, tileController);
    }
    
	/// <summary>
	/// Only sections currently marked in use are exploded.
	/// </summary>
	public void Explode (Transform centre, float propogationSpeed, float power)
	{
		foreach (var sectionList in m_trackSections.Values)
		{
			foreach (var section in sectionList)
			{
				if (section.InUse)
				{
					section.Explode(centre, propogationSpeed, power);
				}
			}
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for a name no sequence entry uses, since only those prefabs were
	/// loaded.
	/// </summary>
	public void AddDuplicateSection(string sectionName)
	{
		var sectionList = m_trackSections[sectionName];
		sectionList.Add(CreateSection(m_trackSectionTemplates[sectionName], m_sectionsParent, m_trackTile, m_tileController));
	}

	private Dictionary<string, Object> LoadSectionTemplates(HashSet<string> usedSectionNames)
	{
		var templates = new Dictionary<string, Object>();

		var trackSectionsObjectList = Resources.LoadAll("TrackSections");
		foreach (Object trackSectionObject in trackSectionsObjectList)
		{
			// Every asset under the TrackSections resources folder must be a GameObject, since the
			// cast result is read without a null check.
			if (usedSectionNames.Contains((trackSectionObject as GameObject).name))
			{
				templates.Add((trackSectionObject as GameObject).name, trackSectionObject);
			}
		}

		return templates;
	}

	/// <summary>
	/// Unions the central, left and right names over all entries of all sequence templates, reading
	/// the components on the prefabs themselves; the HashSet drops repeats.
	/// </summary>
	private HashSet<string> ExtractUsedSectionNames(Object[] trackSectionSequenceTemplates)
	{
		var sectionNames = new HashSet<string>();
		foreach(Object sequenceTemplate in trackSectionSequenceTemplates)
		{
			var sequence = (sequenceTemplate as GameObject).GetComponent<TrackSectionSequence>();
			foreach (var entry in sequence.Entries)
			{
				sectionNames.Add(entry.Central);
				sectionNames.Add(entry.Left);
				sectionNames.Add(entry.Right);
			}
		}
		return sectionNames;
	}

	private Dictionary<string, List<TrackSection>> LoadSections(GameObject parent, Dictionary<string, Object> templates, GameObject trackTileTemplate, TileController tileController)
	{
		Dictionary<string, List<TrackSection>> sections = null;

		// With fewer templates than TrackSection.TYPE.NUM_TYPES, only an error is logged and null
		// is returned.
		if (templates.Keys.Count >= (int)TrackSection.TYPE.NUM_TYPES)
		{
			sections = new Dictionary<string, List<TrackSection>>();
			
			foreach (string name in templates.Keys)
			{
				List<TrackSection> sectionInstances = new List<TrackSection>();
				
				var section = CreateSection(templates[name], parent, trackTileTemplate, tileController);
				sectionInstances.Add(section);

				int numRequiredDuplicates = 0;
				var singleTrackSection = section as SingleTrackSection;
				if (singleTrackSection != null)
				{
					// Example: a single section ending at half track width gets 1 + 3 = 4
					// instances, any other single section 3, a split section 1.
					numRequiredDuplicates = (singleTrackSection.EndWidth == TrackData.HalfTrackWidthInTiles) ? NUM_HALF_DUPLICATE_INSTANCES : NUM_STANDARD_DUPLICATE_INSTANCES;
				}

				for (int numDupesCreated = 0; numDupesCreated < numRequiredDuplicates; ++numDupesCreated)
				{
					sectionInstances.Add(CreateSection(templates[name], parent, trackTileTemplate, tileController));
				}

				sections.Add(name, sectionInstances);
			}
		}
		else
		{
			DEBUG.ERROR("less than four track section prefabs");
		}

		return sections;
	}

	/// <summary>
	/// The TrackSection on a prefab must be a SplitTrackSection or a SingleTrackSection; the else
	/// branch casts to the latter, and each instance is parented before Initialise.
	/// </summary>
	private TrackSection CreateSection(Object sectionTemplate, GameObject parent, GameObject trackTileTemplate, TileController tileController)
	{
		var newPrefab = Instantiate(sectionTemplate) as GameObject;
		if (newPrefab != null)
		{
			var section = newPrefab.GetComponent<TrackSection>();
			if (section != null)
			{
				newPrefab.transform.parent = parent.transform;
				if (section is SplitTrackSection)
				{
					(section as SplitTrackSection).Initialise(trackTileTemplate, tileController);
				}
				else
				{
					(section as SingleTrackSection).Initialise(trackTileTemplate, tileController);
				}
				return section;
			}
			else
			{
				DEBUG.ERROR("no track section script on track section prefab");
			}
		}
		return null;
	}

	public TrackSection MatchSection(string sectionName, TrackSection excluded = null)
	{
		var sectionList = m_trackSections[sectionName];
		// When every instance is in use, another one is made.
		var unusedSections = sectionList.Where(section => (section.InUse == false && section != excluded)).ToList();
		if (unusedSections.Count == 0)
		{
			Debug.Log("no matching sections");
			AddDuplicateSection(sectionName);
			// The list was empty, so the new instance, the last in the pool, is the one returned.
			unusedSections.Add(sectionList[sectionList.Count - 1]);
		}
		return unusedSections[0];
	}

	public TrackSection MatchSection(string sectionName, string leftSectionName, string rightSectionName, bool playerIsOnLeftSection)
	{
		// Order matters: left first, then right excluding left, then the split section; if left
		// and right share a name with one free instance, left takes it and the right lookup grows
		// the pool.
		var leftSection = MatchSection(leftSectionName);
		var rightSection = MatchSection(rightSectionName, leftSection);
		return CreateAggregateTrackSection(MatchSection(sectionName) as SplitTrackSection, leftSection, rightSection, playerIsOnLeftSection);
	}

	public bool IsSplitSection(string sectionName)
	{
		// Uses the pool's first instance to stand for every instance of that name.
		return m_trackSections[sectionName][0] is SplitTrackSection;
	}

	public bool IsGapSection(string sectionName)
	{
		var section = m_trackSections[sectionName][0] as SingleTrackSection;
		if (section != null && section.IsGapSection())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Makes a new GameObject named after the split section plus "Aggregate" on each call; it is
	/// not added to any pool.
	/// </summary>
	private AggregateTrackSection CreateAggregateTrackSection(SplitTrackSection splitSection, TrackSection leftSection, TrackSection rightSection, bool playerIsOnLeftSection)
	{
		var newSection = new GameObject(splitSection.gameObject.name + "Aggregate");
		var aggregate = newSection.AddComponent<AggregateTrackSection>();
		aggregate.Initialise(splitSection, this, m_trackSectionLength, leftSection, rightSection, playerIsOnLeftSection);
		return aggregate;
	}
}
