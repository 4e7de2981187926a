/*
 * Builds and holds one step of a track section sequence as a Unity component: a type plus the
 * names of a central, left and right section. SetupSequenceList walks a section list and turns
 * each split section into a SPLIT_START entry, then SPLIT entries pairing left and right route
 * sections, then a SPLIT_END entry on the section after the split; every other section becomes a
 * STANDARD entry. Each entry sits on its own child GameObject named from a running index that
 * CreateEntry advances.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TrackSectionSequenceEntry : MonoBehaviour {

	public enum TYPE
	{
		STANDARD,
		SPLIT_START,
		SPLIT_END,
		SPLIT,

		NUM_TYPES
	}

	[SerializeField] private TYPE m_type;
	[SerializeField] private string m_central = string.Empty;
	[SerializeField] private string m_left = string.Empty;
	[SerializeField] private string m_right = string.Empty;

	public TYPE Type { get { return m_type; } }
	public string Central { get { return m_central; } }
	public string Left { get { return m_left; } }
	public string Right { get { return m_right; } }

	/// <summary>
	/// Creates a child GameObject named "entry" plus the counter, adds the component and appends it
	/// to entries; objNameIdx is passed by ref so names stay distinct across calls, e.g. entry0,
	/// entry1, entry2.
	/// </summary>
	public static TrackSectionSequenceEntry CreateEntry(GameObject parent, List<TrackSectionSequenceEntry> entries, ref int objNameIdx)
	{
		var obj = new GameObject("entry" + objNameIdx);
		obj.transform.parent = parent.transform;
		var entry = obj.AddComponent<TrackSectionSequenceEntry>();
		objNameIdx++;
		entries.Add(entry);
		return entry;
	}

	public static List<TrackSectionSequenceEntry> SetupSequenceList(List<TrackSection> sections, List<TrackSection> leftSections, List<TrackSection> rightSections, GameObject parent)
	{
		var entries = new List<TrackSectionSequenceEntry>();
		// Left and right lists may differ in length; the longer count sets how many entries a
		// split route produces, and the shorter list repeats its last section.
		var maxNumSections = Mathf.Max(leftSections.Count, rightSections.Count);
		// Set after a split section so the next section in the list closes the split route instead
		// of becoming a standard entry.
		var isSplitSection = false;
		var objNameIdx = 0;
		foreach (TrackSection section in sections)
		{
			if (isSplitSection)
			{
				// Index 0 belongs to SPLIT_START and the last index to SPLIT_END, so only the
				// middle indices get SPLIT entries; with 4 left and 2 right sections, idx 1 pairs
				// left[1] with right[1] and idx 2 pairs left[2] with right[1].
				for (int idx = 1; idx < (maxNumSections - 1); ++idx)
				{
					var entry = CreateEntry(parent, entries, ref objNameIdx);
					entry.Setup(leftSections[Mathf.Min(idx, leftSections.Count - 1)].gameObject.PreClonedName(), rightSections[Mathf.Min(idx, rightSections.Count - 1)].gameObject.PreClonedName());
				}
				// The section following the split becomes SPLIT_END and carries the last left and
				// right names.
				var currEntry = CreateEntry(parent, entries, ref objNameIdx);
				currEntry.Setup(section.gameObject.PreClonedName(), leftSections[leftSections.Count - 1].gameObject.PreClonedName(), rightSections[rightSections.Count - 1].gameObject.PreClonedName(), false);
				isSplitSection = false;
			}
			else
			{
				var entry = CreateEntry(parent, entries, ref objNameIdx);
				if (section is SplitTrackSection)
				{
					// Reads index 0 of both lists, so each needs at least one section whenever a
					// split section appears.
					entry.Setup(section.gameObject.PreClonedName(), leftSections[0].gameObject.PreClonedName(), rightSections[0].gameObject.PreClonedName(), true);
					isSplitSection = true;
				}
				else
				{
					entry.Setup(section.gameObject.PreClonedName());
				}
			}
		}

		return entries;
	}

	public void Setup(string central)
	{
		m_central = central;
		m_type = TYPE.STANDARD;
	}

	public void Setup(string left, string right)
	{
		m_left = left;
		m_right = right;
		m_type = TYPE.SPLIT;
	}

	/// <summary>
	/// The only overload that sets all three names; isSplitStart chooses between SPLIT_START and
	/// SPLIT_END.
	/// </summary>
	public void Setup(string central, string left, string right, bool isSplitStart)
	{
		m_central = central;
		m_left = left;
		m_right = right;
		m_type = isSplitStart ? TYPE.SPLIT_START : TYPE.SPLIT_END;
	}
}
