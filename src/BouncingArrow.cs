/*
 * Moves the arrow back and forth along local X, between its start position and 20 units to the
 * right, taking one second per leg. Each tween starts the next one when it completes, and
 * OnDestroy cancels the tween to end the chain.
 */
using UnityEngine;

public class BouncingArrow : MonoBehaviour
{
	private const float BOUNCING_MOVE_MAX = 20.0f;
	private float _startPositionX;

	private void Start()
	{
	    _startPositionX = transform.localPosition.x;
		Invoke("MoveRight", 0.1f);
	}

	public void MoveRight()
	{
		LeanTween
			.moveLocalX(gameObject, _startPositionX + BOUNCING_MOVE_MAX, 1.0f)
			.setEase(LeanTweenType.easeInSine)
			.setOnComplete(() =>
			{
				MoveLeft();
			});
	}

	private void MoveLeft()
	{
		LeanTween
			.moveLocalX(gameObject, _startPositionX, 1.0f)
			.setEase(LeanTweenType.easeOutSine)
			.setOnComplete(() =>
			{
				MoveRight();
			});
	}

	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
