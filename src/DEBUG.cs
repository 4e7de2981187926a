using UnityEngine;

/// <summary>
/// The game's log: plain and error lines through Unity's Debug; never throws, so every caller
/// carries on after an error.
/// </summary>
public static class DEBUG
{
	public static void LOG(string message)
	{
		Debug.Log(message);
	}

	public static void ERROR(string message)
	{
		Debug.LogError(message);
	}
}
