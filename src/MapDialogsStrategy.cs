/*
 * Connects the map to a dialog viewer. OnCreate spawns the viewer and subscribes to its start, end
 * and add-quest events. OnSetValue opens quest or after-quest dialogs on request. The event
 * handlers turn viewer events back into map values (MVT_DialogsStarted, MVT_DialogsEnded,
 * MVT_NeedAddQuest) and start follow-up game actions. The handlers get no map argument, so each
 * one looks up the MapScript on the main camera.
 */
using UnityEngine;

public class MapDialogsStrategy : IMapStrategy
{
    public void OnCreate(MapScript map)
    {
        GameObject dialogsViewer = GameObject.Instantiate(map.DialogsViewerPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        // The viewer is spawned at the origin and then moved to z -6, so only its depth changes.
        dialogsViewer.transform.position = new Vector3(0f, 0f, -6f);
        map.DialogsViewer = dialogsViewer.GetComponent<DialogsViewer>();
        map.DialogsViewer.InitDialogsViewer();
        // The handlers are attached after InitDialogsViewer and are not removed anywhere in this
        // class.
        map.DialogsViewer.OnStartDialogs += OndStartDialogs;
        map.DialogsViewer.OnEndDialogs += OndEndDialogs;
        map.DialogsViewer.OnNeedAddQuest += OnNeedAddQuest;
    }

    public void OnInit(MapScript map)
    {
    }

    public void Update(MapScript map, float dt)
    {        
    }

    public void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos)
    {

        if (type == MapValueType.MVT_NewQuestBubbleClicked)
        {
            string questId = str;
            map.DialogsViewer.ShowQuestDialog(questId);
        }
        else if(type == MapValueType.MVT_QuestCompleted)
        {
            string questId = str;
            // If no after-quest dialog exists, MVT_DialogsEnded is still raised, tagged
            // 'no_after_quest_dialog'. MapPointsStrategy treats every tag other than 'Intro_1' as
            // a signal to re-enable points and gates.
            if (!map.DialogsViewer.ShowAfterQuestDialog(questId))
            {
                Debug.Log("Call OnEndDialogs if no after dialog exist!");
                map.SetMapValue(MapValueType.MVT_DialogsEnded, 0, 0f, "no_after_quest_dialog", new Vector2());
            }
        }        
    }

    public void OnMouseDown(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseMove(MapScript map, Vector2 pos)
    {
    }

    public void OnMouseUp(MapScript map, Vector2 pos)
    {
    }

    private void OndEndDialogs(string lastDialog)
    {
        Debug.Log("OnEndDialogs!");        
        // The map is told that dialogs ended before any of the dialog-specific follow-ups below
        // run.
        Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_DialogsEnded, 0, 0f, lastDialog, new Vector2());

        if (lastDialog == "Intro_1")
        {
            Singleton<GameManager>.Instance.CallHorseSelection();
        }
        else if(lastDialog == "before_ForgedInTheFire")
        {
            EventData eData = new EventData("OnShowUINeeded");
            Singleton<GameManager>.Instance.EventManager.CallOnShowUINeededEvent(eData);

        }
        else if (lastDialog == "before_BridgeOverTroubledWaters")
        {
            // Tutorial '33' is scheduled only if the user has not seen it and quest
            // 'BridgeOverTroubledWaters' cannot be completed yet.
            if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("33") && !Singleton<GameManager>.Instance.Settings.IsCanCompleteQuest("BridgeOverTroubledWaters"))
            {
                Singleton<GameManager>.Instance.ShowTutorialDelayed("33", 0.5f);
            }
        }

        // This is checked after every dialog end, whichever dialog it was. The flag is cleared
        // before scheduling, so tutorial '36' is queued only once per time the flag is set.
        if (Singleton<GameManager>.Instance.Player.NeedTutor36)
        {
            Singleton<GameManager>.Instance.Player.NeedTutor36 = false;
            Singleton<GameManager>.Instance.ShowTutorialDelayed("36", 0.5f);
        }
    }

    private void OndStartDialogs()
    {
        Debug.Log("OnStartDialogs!");        
        Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_DialogsStarted, 0, 0f, string.Empty, new Vector2());
    }

    private void OnNeedAddQuest(string questId)
    {
        Debug.Log("OnNeedAddQuest");
        Camera.main.transform.GetComponent<MapScript>().SetMapValue(MapValueType.MVT_NeedAddQuest, 0, 0f, questId, new Vector2());
    }

}
