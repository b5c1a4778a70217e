/*
 * Plays a frame-by-frame bag opening and closing animation when items are added, and keeps the bag
 * open for the longest time any event asks for. Each add event opens the bag if it is closed or
 * closing. Update counts the hold time down only once the bag is fully opened, then steps it
 * closed. Opening and closing move one frame per Speed seconds through Invoke, and only the
 * current frame's image is visible. Group is visible while the bag shows, and ButtonsGroup is
 * visible only when the bag is fully closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BagOpener : MonoBehaviour 
{
	/// <summary>
	/// Ordered animation frames: index 0 is the closed pose and the last index is the open pose. At
	/// least one frame is expected.
	/// </summary>
	public List<Image> Frames;
	public CanvasGroup ButtonsGroup;
	public CanvasGroup Group;
	public float Speed = 0.025f;
	private int _currentFrame = 0;

    private BagState _state;
    private float _timeToClose = 0.0f;

    private void Awake()
    {
        EventManager.OnNeedAddItemToBagEvent += OnNeedAddItemToBag; 
        
        // Starts closed: only frame 0 is visible, the bag group is hidden and the buttons are
        // shown.
        CloseBagForce();
    }

    private void OnDestroy()
    {
        EventManager.OnNeedAddItemToBagEvent -= OnNeedAddItemToBag; 
    }

    private void OnNeedAddItemToBag(EventData e)
    {
        // The payload must be a boxed float, or the unbox cast throws.
        float time = (float)e.Data["time"];
        if (_state == BagState.Closed || _state == BagState.Closing) // closed or closing
        {
            OpenBag();
        }
        // Runs after OpenBag, which zeroes the timer, so the new time survives. With 2 s left, an
        // event of 5 sets 5 and an event of 1 keeps 2.
        _timeToClose = Mathf.Max(time, _timeToClose);
    }

    private void Update()
    {
        if (_state == BagState.Opened)
        {
            _timeToClose -= Time.deltaTime;
            if (_timeToClose <= 0.0f)
            {
                CloseBag();
            }
        }
    }

	private void CloseBagForce()
	{
		_state = BagState.Closed;

		LeanTween.cancel(ButtonsGroup.gameObject);
		ButtonsGroup.alpha = 0.0f;
		SetFrameForce(0);
		_timeToClose = 0.0f;
		ButtonsGroup.alpha = 1.0f;
		Group.alpha = 0.0f;
	}

    private void CloseBag()
    {
        _state = BagState.Closing;

        CancelInvoke();
        _timeToClose = 0.0f;

        PlayingClosing();
    }

	private void OpenBag()
	{
        _state = BagState.Opening;

		_timeToClose = 0.0f;
		// Cancels a pending PlayingClosing, so reopening continues upward from whatever frame the
		// close reached.
		CancelInvoke();
		PlayingOpening();
        ButtonsGroup.alpha = 0.0f;
        Group.alpha = 1.0f;
	}

	private void SetFrameForce(int f)
	{
		_currentFrame = f;
		for (int i = 0; i < Frames.Count; i++)
		{
			LeanTween.cancel(Frames[i].gameObject);

			Color color = Frames[i].color;

			if (f == i)
			{
				color.a = 1.0f;
			}
			else
			{
				color.a = 0.0f;				
			}
			Frames[i].color = color;
		}
	}

	private void PlayingClosing()
	{
		if (_currentFrame == 0)
		{
            // Reaching frame 0 finishes the close and shows the buttons in place of the bag.
            _state = BagState.Closed;
	        ButtonsGroup.alpha = 1.0f;
	        Group.alpha = 0.0f;
			return;
		}

		Helpers.SetImageAlpha(Frames[_currentFrame], 0.0f);
		_currentFrame--;
		Helpers.SetImageAlpha(Frames[_currentFrame], 1.0f);
		
		Invoke("PlayingClosing", Speed);
	}

	private void PlayingOpening()
	{
		// Stepping stops at the last frame, and only then does Update start counting _timeToClose
		// down.
		if (_currentFrame == (Frames.Count - 1))
		{
			_state = BagState.Opened;
			return;
		}

		Helpers.SetImageAlpha(Frames[_currentFrame], 0.0f);
		_currentFrame++;
		Helpers.SetImageAlpha(Frames[_currentFrame], 1.0f);
		
		Invoke("PlayingOpening", Speed);
	}
}
