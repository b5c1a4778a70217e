/*
 * Shows tutorial messages one at a time and keeps a queue of tutorials to show later. OpenForm
 * reads an open request and, through TryShowTutorial, hides the current tutorial, rejects the
 * request, queues it or shows it. ButtonOkOnClick takes the next queued id; when none is left, it
 * slides the window away and runs a follow-up tied to the id just closed. Each tutorial is marked
 * as shown in user settings when it is displayed, or right away when tutorials are off, so none
 * appears twice.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TutorUIController : BaseUIController
{
    /// <summary>
    /// Pending tutorial ids in arrival order; an id already in the list is not added again.
    /// </summary>
    private List<string> Queue;
    /// <summary>
    /// Id of the tutorial last shown; it stays set after Hide, so the follow-ups in ButtonOkOnClick
    /// and Hide can read it.
    /// </summary>
    private string _id;
    private GameObject _greenButton;  

    protected override  void Awake()
    {
        base.Awake();
        _greenButton = transform.Find("ButtonOk").gameObject;
        Queue = new List<string>();
        // The window starts inactive; Hide deactivates it again when its slide-out ends.
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns true only when a tutorial is shown now. A request with a "hide" key closes the
    /// current tutorial when its id is empty or matches. An exclusive request is refused while
    /// anything is queued or the window is visible.
    /// </summary>
    public override bool OpenForm(EventData e)
    {        
        string tId = (string)e.Data["id"];
        if (e.Data.ContainsKey("hide"))
        {
            if (tId == string.Empty || tId == _id)
            {
                ButtonOkOnClick();
            }
            return false;
        }
        bool exclusive = (bool)e.Data["exclusive"];
        if (exclusive)
        {
            if (Queue.Count > 0 || gameObject.activeSelf)
            {
                return false;
            }
        }
        bool toqueue = (bool)e.Data["toqueue"];
        return TryShowTutorial(tId, toqueue, true);
    }

    /// <summary>
    /// An empty id takes ids from the front of the queue and skips ones already shown. The loop
    /// stops when the queue empties, so the last id taken may already be shown and is then rejected
    /// below.
    /// </summary>
    private bool TryShowTutorial(string id, bool toQueue, bool forceChange)
    {
        if (id == string.Empty)
        {
            if (Queue.Count == 0)
            {
                return false;
            }
            do
            {
                id = Queue[0];
                Queue.RemoveAt(0);
            }
            while (Queue.Count > 0 && GameManager.Instance.Settings.User.IsTutorialShowed(id));
        }
        if (GameManager.Instance.Settings.User.IsTutorialShowed(id))
        {
            return false;
        }
        if (!GameManager.Instance.Settings.User.Tutorials)
        {
            // With tutorials off, the id is recorded as shown without displaying it, yet id 23
            // still enables the slot machine and its arrow.
            GameManager.Instance.Settings.User.SetTutorialShowed(id);
            if (id == "23")
            {
                MapScript tMapScript = Camera.main.transform.GetComponent<MapScript>();
                tMapScript.ShowArrowAtSlotMachineBubble();
                tMapScript.EnableSlotMachine();
            }
            return false;
        }
        if (toQueue)
        {
            if (!Queue.Contains(id))
            {
                Queue.Add(id);
            }
            return false;
        }
        ShowTutorial(id, forceChange);
        return true;
    }

    private void ShowTutorial(string id, bool force)
    {
        _id = id;
        // Marks the id as shown before displaying it. The OK button is hidden for ids 8, 9 and 35.
        GameManager.Instance.Settings.User.SetTutorialShowed(id);
        Tutor tTutor = transform.Find("Tutor").GetComponent<Tutor>();
        tTutor.ShowData(id, force);
        if (id == "8" || id == "9" || id == "35")
        {
            _greenButton.SetActive(false);
        }
        else
        {
            _greenButton.SetActive(true);
        }

        if (id == "35")
        {
            // Invoke finds the method by its name string, so renaming CallAddGoldForTutor_35
            // breaks this call without a compile error.
            Invoke("CallAddGoldForTutor_35", 1.5f);
        }
    }

    void CallAddGoldForTutor_35()
    {
        EventData tEventData = new EventData("OnTutor35Event");
        GameManager.Instance.EventManager.CallOnTutor35Event(tEventData);
    }

	#region UNITY_FUNCTIONS
	private void Start()
    {
        ReInit();
    }

    private void Update()
    {

    }

    public void ButtonOkOnClick()
    {
        // forceChange is false when moving on to a queued tutorial. Only when nothing is left is
        // the window hidden and the follow-up for _id run: 23 shows the slot machine arrow, 24
        // opens the slot machine, 25 the artefacts window, and 29 and 16 show map arrows after 0.7
        // s.
        if (!TryShowTutorial(string.Empty, false, false))
        {
            Hide();
            if (_id == "23")
            {
                InvokeArrowAtSlotMachine(0.7f);
            }
            else if (_id == "24")
            {
                EventData tData = new EventData("OnOpenFormNeededEvent");
                tData.Data["form"] = UIConsts.FORM_ID.SLOT_MACHINE;
                tData.Data["arrow"] = true;
                GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(tData);
            }
            else if (_id == "25")
            {
                EventData tData = new EventData("OnOpenFormNeededEvent");
                tData.Data["form"] = UIConsts.FORM_ID.ARTEFACTS_WINDOW;
                tData.Data["ischeck"] = false;
                GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(tData);
            }
            else if (_id == "29")
            {
                MapScript tMapScript = Camera.main.transform.GetComponent<MapScript>();
                tMapScript.Invoke("ShowArrowAtInventory", 0.7f);
            }
            else if (_id == "16")
            {
                MapScript tMapScript = Camera.main.transform.GetComponent<MapScript>();
                tMapScript.Invoke("ShowArrowAtRight", 0.7f);
            }
        }
    }

    private void InvokeArrowAtSlotMachine(float delay)
    {
        Debug.Log("Show!_INVOKE!!!!!!!!!!!");
        MapScript tMapScript = Camera.main.transform.GetComponent<MapScript>();
        tMapScript.Invoke("ShowArrowAtSlotMachineBubble", delay);
        tMapScript.Invoke("EnableSlotMachine", delay);
    }

    public override void Hide()
    {
        // Slides from STOP_POSITION (0, 0, 0) to START_POSITION (0, 768, 0) over 0.35 s with no
        // delay. At the end it notifies the map for id 19, then deactivates the window.
        GameManager.Instance.EventManager.CallOnHideWindowEvent(null);
        MusicManager.playSound("menu_slide_in");
        LeanTween.value(this.gameObject, UIConsts.STOP_POSITION, UIConsts.START_POSITION, UIConsts.HIDE_TWEEN_TIME)
                    .setEase(UIConsts.HIDE_EASE)
                    .setDelay(UIConsts.HIDE_DELAY_TIME)
                    .setOnUpdate((Vector3 val) =>
                 {
                     this.gameObject.GetComponent<RectTransform>().anchoredPosition3D = val;
                 })
                    .setOnComplete(() =>
                 {
                     if (_id == "19")
                     {
                         Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_TutorClosed, 0, 0, string.Empty, new Vector3(0.0f, 0.0f, 0.0f));
                     }
                     gameObject.SetActive(false);
                 });
    }

    public override void ReInit()
    {
        base.ReInit();
    }
    #endregion
}
