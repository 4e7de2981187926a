/*
 * Builds an obstacle tile by tile. After the delay, each update that finds the timer expired adds
 * the next tile 25 units to one side, alternating sides, and tweens it into its location. Tiles
 * are spaced by a tenth of the per-tile time. The last tile carries onFinished and stops the
 * transition. Reset must run before Begin.
 */
using System;
using UnityEngine;

public class ObstacleSpawnTransition : ObstacleTransition
{
	const float GAP_RATIO = 0.1f;
	const float TILE_OUT_DISTANCE = 25.0f;


	Obstacle m_obstacle;
	Action m_onFinished;
	float m_tileTransitionTime;
	float m_tileTransitionTimeGap;
	float m_timer;
	int m_currentTileIdx;
	bool m_running;
	Vector3 m_offset = Vector3.zero;

	public ObstacleSpawnTransition(Obstacle obstacle, Action onFinished)
	{
		m_obstacle = obstacle;
		m_onFinished = onFinished;
	}

	public void Reset(float totalTransitionTime)
	{
		m_tileTransitionTime = totalTransitionTime/((m_obstacle.TileLocations.Count-1.0f)*GAP_RATIO + 1.0f);
		m_tileTransitionTimeGap = m_tileTransitionTime*GAP_RATIO;

		m_offset = new Vector3(TILE_OUT_DISTANCE, 0, 0);
	}

	public override void Begin(float delay)
	{
		m_timer = delay;
		m_currentTileIdx = 0;
		m_running = true;
	}

	public override void Stop()
	{
		m_running = false;
	}

	public override void UpdateTransition(float delta)
	{

		if (m_running)
		{
			m_timer -= Time.deltaTime;

			if (m_timer <= 0)
			{
				// The index is bumped before the parity test, so the first tile (count 1) comes in
				// from -x and the second from +x.
				Locator targetLocation = m_obstacle.TileLocations[m_currentTileIdx++];

				if (m_currentTileIdx>=m_obstacle.TileLocations.Count)
				{
					MoveTile(targetLocation, m_currentTileIdx % 2 == 0 ? m_offset : -m_offset, m_obstacle, m_tileTransitionTime, m_onFinished);
					Stop();
				}
				else
				{
					MoveTile(targetLocation, m_currentTileIdx % 2 == 0 ? m_offset : -m_offset, m_obstacle, m_tileTransitionTime);
					m_timer += m_tileTransitionTimeGap;
				}
			}
		}
	}

	void MoveTile(Locator tileLocation, Vector3 offset, Obstacle obstacle, float time, Action onFinished=null)
	{
		Tile tile = obstacle.AddTile(tileLocation, offset);

		if (tile != null)
		{
			(tile as RenderTile).MoveIn(tileLocation, time, 0, onFinished);
		}
	}
}
