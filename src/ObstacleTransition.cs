/*
 * Shared interface for delayed-start, per-frame-updated, stoppable obstacle transitions.
 */
using UnityEngine;

public abstract class ObstacleTransition
{
	public abstract void Begin(float delay);
	public abstract void Stop();
	public abstract void UpdateTransition(float delta);

}
