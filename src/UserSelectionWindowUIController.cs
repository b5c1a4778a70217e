/*
 * Shows the saved user names in a window with four reused list rows, scrolled by a scrollbar whose
 * value picks which name fills the top row. Start builds the rows and deactivates the window.
 * OpenForm calls Refill, which reloads the names from settings in reverse order and restores the
 * scroll position saved there. Each scroll refills the row texts and re-highlights the selected
 * user by name. Closing saves the scroll state and, if the selection changed, switches the
 * settings user and raises a user-changed event; delete and add-new hide the window and ask for
 * another form.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UserSelectionWindowUIController : BaseUIController
{
    /// <summary>
    /// Number of pooled rows; it also sets how many names fit without scrolling and enters the
    /// scroll-to-row mapping.
    /// </summary>
    private const int LIST_SIZE = 4;

    private const float START_X = 0;
    private const float START_Y = 95;
    /// <summary>
    /// Rows stack downward from START_Y, so row 2 sits at y = 95 - 43 * 2 = 9.
    /// </summary>
    private const float ITEMS_DY = 43;

    private GameObject _button_delete;
    private GameObject _button_addnew;

    private List<string> _usersNames;
    /// <summary>
    /// Name of the highlighted user; it reaches settings only when the window is closed.
    /// </summary>
    private string _currentUser;

    public UnityEngine.UI.Scrollbar Scroll { get; set; }

    private List<GameObject> _scrollItems;

    public UserSelectionWindowUIController()
        : base()
    {
    }

    public override bool OpenForm(EventData e)
    {
        Refill();
        return true;
    }

    void OnScrollValueChanged(float value)
    {
        UpdateScrollList();
    }

    void Refill()
    {
        ReInit();
        // Starts from the settings' active user, dropping any selection left from an earlier
        // opening.
        _currentUser = GameManager.Instance.Settings.User.Name;

        _usersNames.Clear();

        List<string> l = new List<string>();
        foreach (KeyValuePair<string, UserData> u in GameManager.Instance.Settings.Users)
        {
            l.Add(u.Key);
        }

        // Names are stored in the reverse of the settings' enumeration order.
        for (int i = l.Count - 1; i >= 0; i--)
        {
            _usersNames.Add(l[i]);
        }

        SetCurrentItemNormStart();
    }

    void SetCurrentItemNormStart()
    {
        // Four names or fewer all fit, so the scrollbar is hidden and reset to 0.
        if (_usersNames.Count < LIST_SIZE + 1)
        {
            Scroll.value = 0;
            Scroll.gameObject.SetActive(false);

            UpdateScrollList();
            return;
        }

        Scroll.gameObject.SetActive(true);

        // The saved vector holds x = name count when saved and y = scroll value.
        Vector2 savedNorm = GameManager.Instance.Settings.UserSelectionNorm;

        if ((int)savedNorm.x == _usersNames.Count)
        {
            Scroll.value = savedNorm.y;
        }
        else
        {            
            if (savedNorm.x == 0)
            {
                Scroll.value = 0;
            }
            else
            {
                // Rescales when the count has changed: saved (6, 0.4) with 8 names now gives 0.4 *
                // 8 / 6 ≈ 0.533, which is then saved with the new count.
                Scroll.value = savedNorm.y * _usersNames.Count / savedNorm.x;
            }

            GameManager.Instance.Settings.UserSelectionNorm = 
                new Vector2(_usersNames.Count, Scroll.value);            
        }

        UpdateScrollList();
    }

    int NormToItemNumber(float norm)
    {
        if (norm == 0)
        {
            return 0;
        }

        int count = _usersNames.Count;
        // With 8 names, mult = 1 / 4.5, so norm 1 gives row 4 (names 4 to 7 shown) and norm 0.5
        // gives 2.
        float mult = 1f / (count - LIST_SIZE + 0.5f);

        int item = (int)(norm / mult);

        return item;
    }

    /// <summary>
    /// Turns a name index into a scroll value: indexes inside the first page give 0, and indexes in
    /// the last page are pulled back; with 8 names, index 6 becomes 4 and gives 4 / 4.5 ≈ 0.889.
    /// </summary>
    float ItemNumberToNorm(int item)
    {
        int count = _usersNames.Count;
        if (item < LIST_SIZE)
        {
            return 0;
        }

        int delta = count - item;
        if (delta < LIST_SIZE)
        {
            item -= (LIST_SIZE - delta);
        }

        float mult = 1f / (count - LIST_SIZE + 0.5f);

        float norm = item * mult;
        return norm;
    }

    void Start()
    {
        _button_delete = transform.Find("ButtonDelete").gameObject;
        _button_addnew = transform.Find("ButtonAddNew").gameObject;

        Scroll = HelperFunctions.GetChildGameObject(gameObject, "ScrollBar_Users").GetComponent<Scrollbar>();
        Scroll.onValueChanged.AddListener(OnScrollValueChanged);

        _scrollItems = new List<GameObject>();

        for (int i = 0; i < LIST_SIZE; i++)
        {
            // Each row is parented to this window, and each name is set by UpdateScrollList.
            GameObject item = Instantiate(Resources.Load("Prefabs/UI/user_selection_window/UserListItem") as GameObject);
            item.transform.SetParent(transform);
            item.transform.localPosition = new Vector3(START_X, START_Y - ITEMS_DY * i, 0.1f);
            item.transform.localScale = Vector3.one;

            item.name = "Item_" + i;
            item.GetComponent<UIButton>().AllowInteractableAfterAntiClick = false;

            _scrollItems.Add(item);
        }

        _usersNames = new List<string>();
        _currentUser = string.Empty;

        gameObject.SetActive(false);
    }

    void UpdateScrollList()
    {
        int startn = NormToItemNumber(Scroll.value);

        for (int i = 0; i < LIST_SIZE; i++)
        {
            // Rows past the end of the list are hidden, but they keep their old text.
            if (startn >= _usersNames.Count)
            {
                _scrollItems[i].SetActive(false);
            }
            else
            {
                _scrollItems[i].SetActive(true);
                _scrollItems[i].transform.Find("Text").GetComponent<Text>().text = _usersNames[startn];
            }

            startn++;
        }

        // Rows now hold new names, so the highlight is applied again by name.
        SelectItem(_currentUser);
    }

    private void ButtonCloseOnClick()
    {
        Hide();

        // Saved so that SetCurrentItemNormStart can restore or rescale the position on the next
        // opening.
        GameManager.Instance.Settings.UserSelectionNorm = 
            new Vector2(_usersNames.Count, Scroll.value);
        
        if (_currentUser != GameManager.Instance.Settings.User.Name)
        {
            GameManager.Instance.Settings.ChangeUser(_currentUser);

            EventData e = new EventData("OnUserChangedEvent");           
            GameManager.Instance.EventManager.CallOnUserChangedEvent(e);
        }
    }

    private void ButtonDeleteOnClick()
    {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "delete_user";
        // Sends the highlighted name, which may differ from the active user in settings.
        e.Data["parameter"] = _currentUser;

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    private void ButtonAddNewOnClick()
    {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.NEW_USER_WINDOW;
        e.Data["isforce"] = false;

        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    /// <summary>
    /// The argument is a row index, not a list index, so the name comes from the row's text.
    /// </summary>
    private void Item_0OnClick()
    {
        SelectItem(0);
    }

    private void Item_1OnClick()
    {
        SelectItem(1);
    }

    private void Item_2OnClick()
    {
        SelectItem(2);
    }

    private void Item_3OnClick()
    {
        SelectItem(3);
    }

    private void SelectItem(int number)
    {
        GameObject item = _scrollItems[number];
        string newuser = item.transform.Find("Text").GetComponent<Text>().text;

        // Re-clicking the selected row changes nothing.
        if (_currentUser == newuser)
        {
            return;
        }

        // All rows are enabled and dimmed to half alpha; the chosen row is then disabled and
        // brightened to mark the selection.
        for (int i = 0; i < LIST_SIZE; i++)
        {
            Text t = _scrollItems[i].transform.Find("Text").GetComponent<Text>();
            _scrollItems[i].GetComponent<Button>().interactable = true;
            t.color = new Color(1, 1, 1, 0.5f);
        }

        _currentUser = newuser;
        item.GetComponent<Button>().interactable = false;
        Text t2 = item.transform.Find("Text").GetComponent<Text>();
        t2.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Clears the highlight, then marks the first row whose text matches; if no row matches, no row
    /// is marked and _currentUser keeps its value.
    /// </summary>
    void SelectItem(string newUser)
    {
        for (int i = 0; i < LIST_SIZE; i++)
        {
            Text t = _scrollItems[i].transform.Find("Text").GetComponent<Text>();
            _scrollItems[i].GetComponent<Button>().interactable = true;
            t.color = new Color(1, 1, 1, 0.5f);
        }

        for (int i = 0; i < LIST_SIZE; i++)
        {
            GameObject item = _scrollItems[i];
            Text t = item.transform.Find("Text").GetComponent<Text>();
            if (t.text == newUser)
            {
                _currentUser = newUser;
                item.GetComponent<Button>().interactable = false;
                t.color = new Color(1, 1, 1, 1);
                break;
            }
        }
    }

    /// <summary>
    /// Refill calls this first, so the button labels are re-localized each time the window opens.
    /// </summary>
    public override void ReInit()
    {
        base.ReInit();

        _button_addnew.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("AddNewPlayer");
        _button_delete.transform.Find("Text").GetComponent<Text>().text = Localer.GetText("Delete");
    }
}
