using UnityEngine;

/// <summary>
/// Base of the pop-ups that point at a spot of the map or the board. A pop-up is not a window: it
/// listens to its own show and hide events, is shown at a position and parked at
/// UIConsts.START_POSITION while hidden. The pointer counts as over it while over its background.
/// </summary>
public class BasePopUpController : BaseUIController
{
	/// <summary>
	/// The pop-up's background; set before ReInit.
	/// </summary>
	protected GameObject FonGameObject;

	/// <summary>
	/// The pop-up hides when the pointer leaves it.
	/// </summary>
	protected bool MouseOutside;

	/// <summary>
	/// Added to the background's width and height for the room the pop-up needs on screen; set
	/// before ReInit.
	/// </summary>
	protected float _dWidth;
	protected float _dHeight;

	/// <summary>
	/// The pop-up is shown.
	/// </summary>
	protected bool _active;

	private Vector2 _size;
	private GameObject _listened;

	/// <summary>
	/// Measures the background and listens to the pointer over it.
	/// </summary>
	public override void ReInit()
	{
		base.ReInit();
		if (FonGameObject == null)
		{
			return;
		}
		Vector2 fonSize = FonGameObject.GetComponent<RectTransform>().sizeDelta;
		_size = new Vector2(fonSize.x + _dWidth, fonSize.y + _dHeight);
		if (_listened != FonGameObject)
		{
			_listened = FonGameObject;
			ListenToPointer(FonGameObject);
		}
	}

	/// <summary>
	/// Moves a point of the design area (origin top left) so that the pop-up centred on it stays
	/// inside the design area.
	/// </summary>
	public Vector3 UiCorrect(Vector3 pos)
	{
		pos.x = Mathf.Clamp(pos.x, _size.x / 2f, UIConsts.DESIGN_RESOLUTION.x - _size.x / 2f);
		pos.y = Mathf.Clamp(pos.y, _size.y / 2f, UIConsts.DESIGN_RESOLUTION.y - _size.y / 2f);
		return pos;
	}

	public virtual void Show(Vector3 pos)
	{
		_active = true;
		GetComponent<RectTransform>().anchoredPosition3D = pos;
	}

	public override void Hide()
	{
		_active = false;
		GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
	}

	protected override void OnPointerExit()
	{
		base.OnPointerExit();
		if (MouseOutside)
		{
			Hide();
		}
	}
}
