using UnityEngine;

public static class GameObjectExtension
{
	private const string CLONE_SUFFIX = "(Clone)";

	/// <summary>
	/// Finds the named child, or null. Direct children are searched first; only when recursive
	/// are their children searched too, so a branch's "Track" never matches another branch's.
	/// </summary>
	public static GameObject FindChild(this GameObject parent, string name, bool recursive = true)
	{
		Transform root = parent.transform;
		for (int i = 0; i < root.childCount; i++)
		{
			if (root.GetChild(i).name == name)
			{
				return root.GetChild(i).gameObject;
			}
		}

		if (recursive)
		{
			for (int i = 0; i < root.childCount; i++)
			{
				GameObject found = root.GetChild(i).gameObject.FindChild(name, true);
				if (found != null)
				{
					return found;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The name without Unity's "(Clone)" suffixes, so "First(Clone)(Clone)" gives "First"; pools
	/// and sequences are keyed by these names.
	/// </summary>
	public static string PreClonedName(this Object o)
	{
		string name = o.name;
		while (name.EndsWith(CLONE_SUFFIX))
		{
			name = name.Substring(0, name.Length - CLONE_SUFFIX.Length);
		}
		return name;
	}

	/// <summary>
	/// Parents the object to the component's transform, so it moves and turns with it.
	/// </summary>
	public static void ParentTo(this GameObject child, Component parent)
	{
		child.transform.parent = parent.transform;
	}
}
