/*
 * Shows the user's gold count and rolls the number toward each new value. Start sets the count at
 * once, with no animation. Each gold change event spawns a "+N" popup for gains and tweens the
 * displayed number from its current value to the new total. _count holds the target and
 * _currentCount holds the value on screen. The plus button opens the shop on its gold tab.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldDock : MonoBehaviour
{
	private const float CHANGE_SPEED = 0.01f;
	private const float MAX_TIME = 5.0f;
	
	private Text _countText;
	private int _count;
	private int _currentCount;

    private GameObject _heartDockPlusPopupPrefab;

	private void Awake()
	{
		EventManager.OnGoldCountChangedEvent += OnGoldCountChanged; 

		_heartDockPlusPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/HeartDockPlusPopup", typeof(GameObject)) as GameObject;
	}

	private void OnDestroy()
	{
		EventManager.OnGoldCountChangedEvent -= OnGoldCountChanged;
	}

	private void OnGoldCountChanged(EventData e)
	{
		int newCount = Singleton<GameManager>.Instance.Settings.User.GetGoldCount();
        // The gain is measured from the last target, not from the on-screen value, so two quick
        // gains of 50 show +50 twice.
        int diff = newCount - _count;
        if (diff > 0)
        {
            GameObject obj = Instantiate(_heartDockPlusPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            obj.GetComponent<HeartDockPlusPopup>().SetAmount(diff);
            obj.GetComponent<HeartDockPlusPopup>().StartAnimation();
            obj.transform.SetParent(transform, false);
            obj.transform.localPosition = new Vector3(-45.0f, -10.0f, 0.0f);
            obj.transform.SetAsLastSibling();
        }
		SetCount(newCount);
	}

	private void Start()
	{
		_countText = transform.Find("CountText").GetComponent<Text>();
        SetCountForce(Singleton<GameManager>.Instance.Settings.User.GetGoldCount());
	}

    private void SetCountForce(int count)
    {
        LeanTween.cancel(gameObject);
        _count = count;

        UpdateCount(count);
    }

	private void UpdateCount(int count)
	{
		_countText.text = count.ToString();
        _currentCount = count;
	}

	private void SetCount(int count)
	{
		_count = count;
		GameObject obj = gameObject;
		
		// Cancels any running roll, so the new roll starts from the number currently shown.
		LeanTween.cancel(obj);
		
		// Takes 0.01 s per unit, capped at 5 s: 100 to 350 takes 2.5 s, while 100 to 1000 would
		// take 9 s and is cut to 5.
		float time = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
		if (time > MAX_TIME)
		{
			time = MAX_TIME;
		}
		
		LeanTween.value(obj, _currentCount, _count, time).setOnUpdate((float val) => {
			// The cast truncates, so values in the middle of the tween round toward zero.
			UpdateCount((int)val);
        });
	}

	public void PlusButtonOnClick()
	{
        EventData openFormEventData = new EventData("OnOpenFormNeededEvent");        
        openFormEventData.Data["tab"] = "gold";
        openFormEventData.Data["form"] = UIConsts.FORM_ID.SHOP;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(openFormEventData);
	}
}
