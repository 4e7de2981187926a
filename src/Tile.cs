/*
 * Base tile whose visibility is its renderer's enabled flag. Show and Hide both reset a timer that
 * UpdateTile advances only while the tile is visible, giving how long it has been shown.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{
	float m_shownTimer;

	public float ShownTime
	{
		get { return m_shownTimer; }
	}

	public bool Shown()
	{
		return GetComponent<Renderer>().enabled;
	}

	public virtual void Show()
	{
		m_shownTimer = 0;
		GetComponent<Renderer>().enabled = true;
	}

	public virtual void Hide()
	{
		m_shownTimer = 0;
		GetComponent<Renderer>().enabled = false;
	}

	public void MatchPositionRotationTo(Tile other)
	{
		this.transform.position = other.transform.position;
		this.transform.rotation = other.transform.rotation;
	}

	public virtual void UpdateTile(float deltaTime)
	{
		if (GetComponent<Renderer>().enabled)
			m_shownTimer += deltaTime;
	}
}
