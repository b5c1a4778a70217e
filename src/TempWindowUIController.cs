/*
 * A small window whose home button saves settings and goes to the main menu; Show only snaps it to
 * its stop position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TempWindowUIController : BaseUIController
{

    private GameObject _homeButton;

    void Start()
    {
        _homeButton = transform.Find("MapButtonHome").gameObject;
        (_homeButton.transform).GetComponent<PopupTrigger>().enabled = false;
    }

    public void MapButtonHomeOnClick()
    {
        GameManager.Instance.Settings.Save(false);
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
    }

    /// <summary>
    /// Show does not call the base Show; it only sets the anchored position to
    /// UIConsts.STOP_POSITION.
    /// </summary>
    public override void Show()
    {


        base.gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
    }
}
