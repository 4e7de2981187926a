/*
 * Drives a tower built from TrackTowerLevel children, passing each call to every level; with
 * ExecuteInEditMode, Awake gathers the levels, inactive ones included, in the editor as well.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public class TrackTower : MonoBehaviour
{
	private const float MOVE_IN_TIME = 6f;

	private List<TrackTowerLevel> m_levels;

	[SerializeField] private float m_propAlongSequence;

	public float PropAlongSequence { get { return m_propAlongSequence; } set { m_propAlongSequence = value; } }

	private void Awake()
	{
		m_levels = gameObject.GetComponentsInChildren<TrackTowerLevel>(true).ToList();
	}

	public void Initialise(GameObject tileTemplate, TileController tileController)
	{
		foreach (var level in m_levels)
		{
			level.Initialise(tileTemplate, tileController);
		}

		Hide();
	}

	public void ResetGame()
	{
		EndMovement();
	}

	private void EndMovement()
	{
		foreach (var level in m_levels)
		{
			level.EndMovement();
		}
	}

	public void Explode(Transform centre, float propogationSpeed)
	{
		EndMovement();
		
		foreach (var level in m_levels)
		{
			level.Explode(centre, propogationSpeed, 30f);
		}
	}

	/// <summary>
	/// Staggers the levels' drop from 100 units up; with 10-unit sections, m_propAlongSequence 0.5
	/// and 8 seconds to cover 25 units, five levels get delays 2, 3, 4, 5 and 6, each with
	/// startDelay 2.
	/// </summary>
	public void MoveIn(SpeedController speed, float trackSectionLength)
	{
		float distance = (2f + m_propAlongSequence) * trackSectionLength;
		var timeToCover = speed.TimeToCoverDistance(distance);
		var currentDelay = Mathf.Max(timeToCover - MOVE_IN_TIME, 0f);

		float startDelay = 2f;
		float incDelay = (MOVE_IN_TIME - startDelay)/(m_levels.Count - 1);
		foreach (var level in m_levels)
		{
			level.MoveInFrom(new Vector3(0f, 100f, 0f), startDelay, currentDelay);
			currentDelay += incDelay;
		}
	}
	
	public void Hide()
	{
		foreach (var level in m_levels)
		{
			level.Hide();
		}
	}

	public void Show()
	{
		foreach (var level in m_levels)
		{
			level.ShowMerged();
		}
	}

	public delegate void SetupFunction(GameObject tower, List<TrackSection> sequenceSections, List<TrackSection> leftSections, List<TrackSection> rightSections);
}
