using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug messages shown on screen: the latest few are kept for the overlay, and each is printed as
/// "[message] text" when added.
/// </summary>
public static class OnScreenMessages
{
	public const int MAX_MESSAGES = 8;

	private static CircularBuffer<string> m_messages = new CircularBuffer<string>(MAX_MESSAGES, CircularBuffer<string>.TYPE.FIFO);

	/// <summary>
	/// The messages on screen, oldest first.
	/// </summary>
	public static IEnumerable<string> Messages { get { return m_messages; } }

	public static void Add(string message)
	{
		m_messages.Add(message);
		Debug.Log("[message] " + message);
	}
}
