/*
 * Shows one localized help page at a time from the Pages list, opened by an event that carries the
 * starting page index and the name of the window that asked for help. Awake caches the two scroll
 * arrows, which ShowPage needs before any page is shown. ShowPage clamps the index, activates only
 * that page and hides the arrow at each end; the scroll buttons just move the index by one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help pages, one shown at a time from "page"; the scroll buttons page through them. Closing goes
/// back to the window named by "caller".
/// </summary>
public class HelpUIController : BaseUIController
{
    public List<GameObject> Pages;

    private string _caller;
    private int _page;
    private GameObject _buttonScrollLeft;
    private GameObject _buttonScrollRight;

    public override bool OpenForm(EventData e)
    {
        _caller = (string)e.Data["caller"];
        ShowPage((int)e.Data["page"]);
        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        _buttonScrollLeft = transform.Find("ButtonScrollLeft").gameObject;
        _buttonScrollRight = transform.Find("ButtonScrollRight").gameObject;
    }

    private void Start()
    {
        ReInit();
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    private void ShowPage(int page)
    {
        // Clamping keeps out-of-range numbers valid: with 3 pages, 5 becomes 2 and -1 becomes 0.
        _page = Mathf.Clamp(page, 0, Pages.Count - 1);
        for (int i = 0; i < Pages.Count; i++)
        {
            Pages[i].SetActive(i == _page);
        }
        _buttonScrollLeft.SetActive(_page > 0);
        // With 3 pages, page 2 hides the right arrow and page 0 hides the left one.
        _buttonScrollRight.SetActive(_page < Pages.Count - 1);
    }

    public void ButtonScrollLeftOnClick()
    {
        ShowPage(_page - 1);
    }

    public void ButtonScrollRightOnClick()
    {
        ShowPage(_page + 1);
    }

    public void ButtonCloseOnClick()
    {
        Hide();
        // Only the "options" caller gets a window reopened; any other caller just closes help.
        if (_caller == "options")
        {
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.OPTIONS_WINDOW;
            // Any scene other than the main menu is reported as "match3".
            e.Data["scene"] = GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU ? "mainmenu" : "match3";
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        }
    }

    /// <summary>
    /// Page i shows the text "help_i".
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();
        for (int i = 0; i < Pages.Count; i++)
        {
            // Each page needs a child named "Text"; the key comes from the page index, so
            // reordering Pages changes which text each page shows.
            Pages[i].transform.Find("Text").GetComponent<Text>().text = Localer.GetText("help_" + i);
        }
    }
}
