using UnityEngine;
using DG.Tweening;
using System;

public class RenderTile : Tile
{
	Tweener m_positionTweener;
	Tweener m_rotationTweener;
	Action m_onMovementComplete;

	public void MoveIn(Locator target, float moveInTime, float startTimeOffset, Action onMovementComplete = null)
	{
		// Position and rotation tween in local space over the same time; the callback hangs only
		// on the position tween.
		m_positionTweener = transform.DOLocalMove(target.LocalPosition, moveInTime).SetEase(Ease.OutSine).OnComplete(OnTweenComplete);

		// Rotation is tweened only when it differs, so m_rotationTweener may hold one from an
		// earlier move.
		if (transform.localRotation != target.LocalRotation)
		{
			m_rotationTweener = transform.DOLocalRotate(target.LocalRotation.eulerAngles, moveInTime, RotateMode.Fast);
		}

		m_onMovementComplete = onMovementComplete;
	}

	public void StopMovement()
	{
		// Complete jumps tweens to the end, so the completion callback still fires. Rotation goes
		// first: the position tween's callback clears both tweeners.
		if (m_rotationTweener != null)
			m_rotationTweener.Complete();

		if (m_positionTweener != null)
			m_positionTweener.Complete();

	}

	void OnTweenComplete()
	{
		m_positionTweener = null;
		m_rotationTweener = null;

		if (m_onMovementComplete != null)
		{
			m_onMovementComplete();
			m_onMovementComplete = null;
		}
	}


}
