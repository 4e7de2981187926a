/*
 * Moves an obstacle to a new locator and then flies its tiles into their target locations, with a
 * glow animation running alongside. Reset must come before Begin, since it sets the per-tile time
 * and the locator that Begin uses. Begin repositions the obstacle at once while holding the tiles
 * in place. UpdateTransition counts down the delay, then starts every tile's move in the same
 * frame along with the glow conclusion. When the last tile's move ends, Stop runs and onFinished
 * fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleMoveTransition : ObstacleTransition
{

	const float GAP_RATIO = 0.1f;

	Obstacle m_obstacle;
	Locator m_obstacleLocator;
	ObstacleGlowAnimation m_glowAnimation;
	Action m_onFinished;
	float m_tileTransitionTime;
	float m_tileTransitionTimeGap;
	float m_timer;
	bool m_running;
	bool m_enabled;

	public ObstacleMoveTransition(Obstacle obstacle, Material standardMaterial, Material transitionMaterial, Action onFinished)
	{
		m_obstacle = obstacle;
		m_onFinished = onFinished;

		m_glowAnimation = new ObstacleGlowAnimation(obstacle.Tiles, standardMaterial, transitionMaterial);
	}


	public bool Enabled
	{
		get { return m_enabled; }
	}

	public void Reset(float totalTransitionTime, Locator obstacleLocator)
	{
		// Sizes each tile's time so that n tiles staggered by a 10% gap fit the total: with 11
		// tiles and 2 s, each tile gets 2/(10*0.1+1) = 1 s and the gap is 0.1 s.
		m_tileTransitionTime = totalTransitionTime/((m_obstacle.TileLocations.Count-1.0f)*GAP_RATIO + 1.0f);
		m_tileTransitionTimeGap = m_tileTransitionTime*GAP_RATIO;

		m_obstacleLocator = obstacleLocator;

		m_enabled = true;
	}

	public override void Begin(float delay)
	{
		m_timer = delay;
		m_running = true;

		// since tiles aren't a child of the obstacle any longer, we need to move both obstacle and tiles together
		Vector3 oldPosition = m_obstacle.transform.position;
		m_obstacle.PositionObstacle(m_obstacleLocator);
		Vector3 offset = m_obstacle.transform.position - oldPosition;
		m_obstacle.Tiles.ForEach(tile => tile.transform.position -= offset);

		m_glowAnimation.BeginAnimation(delay);
	}

	public override void Stop()
	{
		m_running = false;
		m_enabled = false;

		m_glowAnimation.End();
	}

	public override void UpdateTransition(float delta)
	{

		if (m_running)
		{
			// The tiles move on the first frame the timer falls below zero, so a zero delay moves
			// them on the first update; after that the timer stays below zero.
			if (m_timer >= 0.0f)
			{
				m_timer -= Time.deltaTime;

				if(m_timer < 0.0f)
				{
					MoveTiles(m_obstacle.Tiles, m_obstacle.TileLocations, m_tileTransitionTime, OnTransitionFinished);
					m_glowAnimation.BeginAnimationConclusion();
				}
			}

			m_glowAnimation.Update();
		}
	}

	void OnTransitionFinished()
	{
		Stop();

		if (m_onFinished != null)
		{
			m_onFinished();
		}
	}

	void MoveTiles(List<Tile> tiles, List<Locator> targets, float time, Action onFinished)
	{
		for (int i=0; i<tiles.Count; ++i)
		{
			// Only the last tile carries the finish callback; all tiles start in the same frame
			// with the same duration.
			Action finishCB = (i == tiles.Count-1) ? onFinished : null;
			MoveTile(tiles[i], targets[i], time, finishCB);
		}
	}

	void MoveTile(Tile tile, Locator targetLocation, float time, Action onFinished=null)
	{
		tile.Show();
		(tile as RenderTile).MoveIn(targetLocation, time, 0, onFinished);
	}
}
