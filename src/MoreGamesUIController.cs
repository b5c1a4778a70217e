/*
 * Builds a paged "more games" panel with one page per entry in the game data's MoreGamesLinks
 * list. On Awake a coroutine clones the template page once for each extra link and stacks every
 * page at the same spot. It then loads each page's banner and screenshot from streaming assets and
 * fills its localized text. Only one page is visible at a time, by CanvasGroup alpha. Each time
 * the form opens, the panel resets to page 0. The scroll buttons cross-fade one step left or
 * right, and the download button opens the link at the current index. Page index i therefore ties
 * together link i, the image files ending in i and the text key ending in i.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class MoreGamesUIController : BaseUIController
{
    /// <summary>
    /// Duration handed to both fade helpers on each page change.
    /// </summary>
    const float CHANGE_SPEED = 0.25f;
    /// <summary>
    /// One CanvasGroup per page: index 0 is the template already in the scene and the rest are its
    /// clones.
    /// </summary>
    List<CanvasGroup> Groups;
    /// <summary>
    /// Shared index into Groups and into MoreGamesLinks, kept between 0 and Groups.Count - 1.
    /// </summary>
    int _currentPage;
    int _pagesCount;
    GameObject _buttonLeft;
    GameObject _buttonRight;

    // Use this for initialization
    void Awake () {
        // Loading the images yields, so the setup has to run as a coroutine.
        StartCoroutine("SetImages");
    }

    IEnumerator SetImages() {
        _pagesCount = GameManager.Instance.GameData.MoreGamesLinks.Count;
        _currentPage = 0;

        Transform tr = transform.Find("MoreGamesFon");
        _buttonLeft = tr.Find("ButtonScrollLeft").gameObject;
        _buttonRight = tr.Find("ButtonScrollRight").gameObject;

        GameObject groupPrefab = tr.Find("Cont").gameObject;
        Groups = new List<CanvasGroup>();
        Groups.Add(groupPrefab.GetComponent<CanvasGroup>());
        // Starts at 1 because the template itself serves as page 0; three links give the template
        // plus two clones, and zero or one link gives no clones.
        for (int i = 1; i < _pagesCount; ++i) {
            GameObject group = Instantiate(groupPrefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
            // SetParent keeps the world position by default, so the local position and scale are
            // copied afterwards to lay the clone exactly over the template.
            group.transform.SetParent(groupPrefab.transform.parent);
            group.transform.localPosition = groupPrefab.transform.localPosition;
            group.transform.localScale = groupPrefab.transform.localScale;
            CanvasGroup grp = group.GetComponent<CanvasGroup>();
            // Clones start hidden; the template's alpha is left alone here and set by ResetPages
            // when the form opens.
            grp.alpha = 0;
            Groups.Add(grp);
        }
            
        // Run before the images load, so the scroll buttons are already right while the pages are
        // still filling in.
        UpdateButtons();
        for (int i = 0; i < Groups.Count; ++i) {
            Transform trG = Groups[i].transform;

            Image banner = trG.Find("Banner").GetComponent<Image>();
            string url = "file://" + Application.streamingAssetsPath + "/MoreGamesBanner_" + i + ".png";
            WWW www = new WWW(url);
            // Each yield waits for the file read to finish before its texture is used, so pages
            // load one after another, banner before screenshot.
            yield return www;
            banner.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(www.texture.width / 2, www.texture.height / 2));
            banner.SetNativeSize();

            Image screenshot = trG.Find("Screenshot").GetComponent<Image>();
            url = "file://" + Application.streamingAssetsPath + "/MoreGamesScreenshot_" + i + ".png";
            www = new WWW(url);
            yield return www;
            screenshot.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(www.texture.width / 2, www.texture.height / 2));
            screenshot.SetNativeSize();

            Text text = trG.Find("Text").GetComponent<Text>();
            text.text = Localer.GetText("MoreGamesBanner_" + i);
        }

        yield return null;
    }

    public override bool OpenForm (EventData e)
    {
        ResetPages();
        return true;
    }

    void ResetPages() {
        _currentPage = 0;
        for (int i = 0; i < Groups.Count; ++i) {
            // Stops fades still running from earlier page changes so they cannot overwrite the
            // alpha values set next.
            LeanTween.cancel(Groups[i].gameObject);
            Groups[i].alpha = 0;
        }
        if (Groups.Count > 0) {
            Groups[0].alpha = 1;
        }

        UpdateButtons();
    }

    public void ButtonCloseOnClick() {
        Hide();
    }

    public void ButtonDownloadOnClick() {
        // Opens the link whose index matches the visible page.
        Application.OpenURL(GameManager.Instance.GameData.MoreGamesLinks[_currentPage]);
    }

    public void ButtonScrollLeftOnClick() {
        ChangePage(-1);
    }

    public void ButtonScrollRightOnClick() {
        ChangePage(1);
    }

    void ChangePage(int dPage) {
        int prevPage = _currentPage;
        _currentPage += dPage;
        
        // A step past either end is undone with no fade; for example, scrolling left on page 0
        // gives -1, which is restored to 0.
        if (_currentPage < 0 || _currentPage >= Groups.Count) {
            _currentPage = prevPage;
            return;
        }

        // The old page fades out while the new one fades in over the same duration.
        Helpers.FadeOutCanvasGroup(Groups[prevPage].gameObject, Groups[prevPage], CHANGE_SPEED, true);
        Helpers.FadeInCanvasGroup(Groups[_currentPage].gameObject, Groups[_currentPage], CHANGE_SPEED, true);
        UpdateButtons();
    }

    void UpdateButtons() {
        // Left is hidden on the first page and right on the last, so a single page hides both.
        if (_currentPage <= 0) {
            _buttonLeft.SetActive(false);
        } else {
            _buttonLeft.SetActive(true);
        }

        if (_currentPage >= Groups.Count - 1) {
            _buttonRight.SetActive(false);
        } else {
            _buttonRight.SetActive(true);
        }
    }
}
