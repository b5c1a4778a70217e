/*
 * Hover popup for the heart dock: shows the vertical popup while lives are below the maximum and
 * the base popup otherwise, creating the vertical one on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupTriggerHeartDock : PopupTrigger
{
	public Object PopupPrefabVertical;
	public GameObject PopupVertical;

	public string TextIdVertical;

	protected override void ShowPopup()
	{
		_isOver = true;

		CheckPopupVertical();

		// True when lives are below the maximum.
		bool hasLives = GameManager.Instance.Player.Lives < Consts.MAX_LIVES_COUNT;
		if (hasLives) {
			PopupVertical.GetComponent<AutosizedPopup>().ShowPopup();
		}
		else {
			Popup.GetComponent<AutosizedPopup>().ShowPopup();
		}
	}

	private void CheckPopupVertical()
	{
		if (PopupVertical == null)
		{
			PopupVertical = (GameObject)Instantiate(PopupPrefabVertical);
			if (_parentForPopup != null)
			{
				PopupVertical.transform.SetParent(_parentForPopup, false);
			}
			else
			{
				Transform parent = transform;
				// Without an explicit parent, walks up ParentForPopupCascade levels: 2 gives the
				// grandparent.
				for (int i = 0; i < ParentForPopupCascade; i++)
				{
					parent = parent.parent;
				}

				PopupVertical.transform.SetParent(parent);
			}
			
			// A non-empty CanvasLayer adds a canvas with its own sorting layer and order.
			if (CanvasLayer != string.Empty)
			{
				Canvas canvas = PopupVertical.AddComponent<Canvas>();
				canvas.overrideSorting = true;
				canvas.sortingLayerName = CanvasLayer;
				canvas.sortingOrder = CanvasSortingOrder;
			}
			// Placed last among its siblings so it draws above them.
			PopupVertical.transform.SetAsLastSibling();
			PopupVertical.GetComponent<AutosizedPopup>().HidePopupForce();
			PopupVertical.GetComponent<AutosizedPopup>().SetText(Localer.GetText(TextIdVertical));
		}
	}

	protected override void HidePopup()
	{
		// Both popups are hidden because either one may be showing.
		_isOver = false;

		CheckPopupVertical();
		PopupVertical.GetComponent<AutosizedPopup>().HidePopup();
		Popup.GetComponent<AutosizedPopup>().HidePopup();
	}
}
