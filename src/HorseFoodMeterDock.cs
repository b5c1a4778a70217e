/*
 * A stick meter for the horse's food, built on HorseMeterBase. Start builds the sticks and fills
 * them to the stored food timer divided by its maximum, and hides the panel when no horse type is
 * set; food-meter events then step the sticks. The plus button feeds the horse and plays a
 * particle that flies along a spline, or asks for the feather popup when the horse is dying.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HorseFoodMeterDock : HorseMeterBase 
{
	private ZActionWorker _worker; 
	private GameObject _flyEffectObj;

	private void Awake()
	{
		EventManager.OnHorseFoodMeterChangedEvent += OnMeterChanged;
		EventManager.OnHorseStateChangedEvent += OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent += OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent += OnHorseAdded;

		// Update advances the worker each frame, which drives the fly effect's spline moves.
		_worker = new ZActionWorker();

		_flyEffectObj = Resources.Load("Prefabs/Map/FoodTrail_particle", typeof(GameObject)) as GameObject;
	}

	private void OnDestroy()
	{
		EventManager.OnHorseFoodMeterChangedEvent -= OnMeterChanged;
		EventManager.OnHorseStateChangedEvent -= OnHorseStateChange;
		EventManager.OnHorseFeatherPopupEvent -= OnHorseFeatherPopup;
		EventManager.OnHorseAddedEvent -= OnHorseAdded;
	}

	private void Update()
	{
		_worker.UpdateActions(Time.deltaTime);
	}

	protected void Start() 
	{
		StartMeter();
		CreateSticks();
		
		UpdateMeterForce(Singleton<GameManager>.Instance.Settings.User.HorseFoodTimer / MapConsts.HORSE_FOOD_MAX_TIME);

		if(Singleton<GameManager>.Instance.Settings.User.HorseType < 0) 
		{
			HideMeterForce();
		}
	}

	public override void PlusButtonOnClick() 
	{
		// Clicks count only while the panel is fully visible.
		if(!IsOpened()) 
		{
			return;
		}
		if(Singleton<GameManager>.Instance.Settings.User.HorseCurrentState == GameData.HorseState.Dying) 
		{
			_showindSomething = true;
			EventData e = new EventData("OnHorseFeatherPopupEvent");
			e.Data["state"] = 1;
			Singleton<GameManager>.Instance.EventManager.CallOnHorseFeatherPopupEvent(e);
		}
		else 
		{
			if(Singleton<GameManager>.Instance.Settings.FeedHorse()) 
			{
				PlayFlyEffect();
			}
		}
	}
	
	public void OnHorseStateChange(EventData e) 
	{
	}

	public void OnHorseFeatherPopup(EventData e) 
	{
		int state = (int)e.Data["state"];

		if(state == 1) 
		{
			_showindSomething = false;
		}
		else 
		{
		}
	}

	public void OnHorseAdded(EventData e) 
	{
		ShowMeter();
	}

	private void PlayFlyEffect() 
    {
	    Vector3 startPoint = new Vector3(342, 17, 0);
	    Vector3 endPoint = new Vector3(0, 0, 0);
	
	    GameObject particlesObject = Instantiate(_flyEffectObj, Vector3.zero, Quaternion.identity) as GameObject;
	    particlesObject.transform.SetParent(transform, false);
        particlesObject.transform.localPosition = startPoint;
	
	    // Random.Range with integers excludes the top value, so one of three splines, chip_get_1
	    // to chip_get_3, is picked.
	    List<Vector3> points = Singleton<GameManager>.Instance.GameData.XMLSplineData["chip_get_" + UnityEngine.Random.Range(1, 4)];
	    MoveSplineAction mva = new MoveSplineAction(particlesObject, points, startPoint, endPoint, 1f);
	    _worker.AddParalelAction(mva);
	    
	    // The effect is destroyed after 2.5 seconds, well after the one-second move ends.
	    Destroy(particlesObject, 2.5f);
    }
}
