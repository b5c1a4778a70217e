/*
 * Asks the player for a name, set up on each opening by the "type" in the event. Refill relabels
 * the prompt from "input_" plus the type, clears the field, disables OK and focuses the field;
 * after that the value-changed listener enables OK only while the field holds text.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for a name; "type" says whose. "horses" names the horse just chosen in horse selection and
/// adds it. OK stays disabled while the field is empty, so an empty name is refused.
/// </summary>
public class InputWindowUIController : BaseUIController
{
    private string _type;
    private InputField _input;
    private GameObject _buttonOk;

    public override bool OpenForm(EventData e)
    {
        _type = (string)e.Data["type"];
        Refill();
        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        _input = transform.Find("InputWindowFon").Find("InputField").GetComponent<InputField>();
        // A new event object replaces the field's onValueChanged, so only this listener remains on
        // it.
        InputField.OnChangeEvent changeEvent = new InputField.OnChangeEvent();
        changeEvent.AddListener(InputWindowOnValueChanged);
        _input.onValueChanged = changeEvent;
        _buttonOk = transform.Find("ButtonOk").gameObject;
    }

    private void Start()
    {
        ReInit();
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    private void Refill()
    {
        transform.Find("InputWindowFon").Find("Text").GetComponent<Text>().text = Localer.GetText("input_" + _type);
        if (_type == "horses")
        {
            // The limit is set only for "horses"; other types keep whatever limit the field
            // already had, including one left from an earlier horses opening.
            _input.characterLimit = MapConsts.HORSE_NAME_MAX_LENGTH;
        }
        _input.text = string.Empty;
        // OK is disabled here because the field has just been emptied.
        _buttonOk.GetComponent<UIButton>().Disable();
        _input.Select();
    }

    private void InputWindowOnValueChanged(string value)
    {
        if (value == string.Empty)
        {
            _buttonOk.GetComponent<UIButton>().Disable();
        }
        else
        {
            _buttonOk.GetComponent<UIButton>().Enable();
        }
    }

    public void ButtonOkOnClick()
    {
        string value = _input.text;
        // An empty value returns without hiding, so the window stays open.
        if (value == string.Empty)
        {
            return;
        }
        Hide();
        if (_type == "horses")
        {
            PlayerSettings settings = GameManager.Instance.Settings;
            // The name is stored before AddHorse, and the horse added is the type already held in
            // User.HorseType.
            settings.User.HorseName = value;
            settings.AddHorse(settings.User.HorseType);
            settings.Save(false);
            GameManager.Instance.EventManager.CallOnHorseAddedEvent(new EventData("OnHorseAddedEvent"));
            // Needs a MapScript on the main camera.
            Camera.main.transform.GetComponent<MapScript>().DialogsViewer.ShowQuestDialog("ForgedInTheFire");
        }
    }

    public override void ReInit()
    {
        base.ReInit();
        // Only the button label is localized here; the prompt text is set in Refill.
        _buttonOk.GetComponent<UIButton>().Label = Localer.GetText("ok");
    }
}
