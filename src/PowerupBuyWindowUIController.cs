/*
 * Runs the single power-up purchase dialog: OpenForm shows one power-up's icon, name, description
 * and gold-bar cost, and the buy button spends gold and adds one to the user's counter. _isShowing
 * stops a second open while the dialog is up, and every close path clears it. _canBuy, set by
 * UpdateBuyButton, decides whether a click buys or sends the user to the gold shop. Opening from
 * "resurrect" with a patch flag shows only the patch, and closing after a resurrect opening
 * reopens the resurrect window.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupBuyWindowUIController : BaseUIController
{
	public static Vector3 BUY_POWERUP_EFFECT_DISTANCE = new Vector3(0f, 70f, 0f);

	private GameData.PowerUpType _powerupType;

	private UIButton _powerupBuyButton;

	private Text _nameText;

	private Text _descriptionText;

	private Text _costText;

	private Image _Icon;

	private int _cost;

	private GameObject _popupPrefab;

	private GameObject _fon;

	private bool _isShowing;

	/// <summary>
	/// Start position of the "+1" effect for each of the six power-up types; a type with no entry
	/// makes the lookup in PowerupBuyButtonOnClick throw.
	/// </summary>
	private System.Collections.Generic.Dictionary<GameData.PowerUpType, Vector3> _effectsPoses;

	private string _fromScreen;

	private bool _canBuy;

	private GameObject _resurrectPatch;

	private bool _oneBoots;

	public override bool OpenForm(EventData e)
	{
		if (_isShowing) {
			return false;
		}
		_powerupType = (GameData.PowerUpType)(int)e.Data["powerup"];
		_resurrectPatch.SetActive(false);
		_oneBoots = e.Data.ContainsKey("one_boots");
		object value;
		_fromScreen = null;
		if (e.Data.TryGetValue("fromScreen", out value)) {
			_fromScreen = (string)value;
			// The patch-only mode returns before _isShowing is set, so a later open is not
			// blocked.
			if (_fromScreen == "resurrect" && e.Data.ContainsKey("resurrect_patch")) {
				_resurrectPatch.SetActive(true);
				return true;
			}
		}
		// The sprite index is the enum value minus one, so the power-up with value 1 uses the
		// first image.
		_Icon.sprite = _fon.GetComponent<PowerupImagesContainer>().PowerupImages[(int)(_powerupType - 1)];
		_Icon.SetNativeSize();
		_nameText.text = Localer.GetText(_powerupType.ToString());
		string text = Localer.GetText(_powerupType + "_descr");
		if (_powerupType == GameData.PowerUpType.Morningstar) {
			// The Morningstar text shows its upgrade level plus 3, so upgrade level 2 reads as 5.
			text = text.Replace("{0}", (Singleton<GameManager>.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
		}
		_descriptionText.text = text;
		_cost = Singleton<GameManager>.Instance.GameData.XMLPowerUpData[_powerupType].GoldBarsCosts;
		_costText.text = _cost.ToString();
		UpdateBuyButton();
		_isShowing = true;
		return true;
	}

	private void Start()
	{
		_isShowing = false;
		_effectsPoses = new System.Collections.Generic.Dictionary<GameData.PowerUpType, Vector3>();
		_effectsPoses.Add(GameData.PowerUpType.Bomb, new Vector3(-477f, 146f));
		_effectsPoses.Add(GameData.PowerUpType.Boots, new Vector3(-477f, 66f));
		_effectsPoses.Add(GameData.PowerUpType.Lightning, new Vector3(-477f, -19f));
		_effectsPoses.Add(GameData.PowerUpType.Morningstar, new Vector3(-477f, -98f));
		_effectsPoses.Add(GameData.PowerUpType.Tornado, new Vector3(-477f, -174f));
		_effectsPoses.Add(GameData.PowerUpType.Fire, new Vector3(-477f, -264f));
		Transform fonTransform = base.transform.Find("PowerupBuyFon");
		_fon = fonTransform.gameObject;
		_nameText = fonTransform.Find("NameText").GetComponent<Text>();
		_descriptionText = fonTransform.Find("DescriptionText").GetComponent<Text>();
		_costText = fonTransform.Find("CostText").GetComponent<Text>();
		_Icon = fonTransform.Find("Icon").GetComponent<Image>();
		_powerupBuyButton = base.transform.Find("PowerupBuyButton").GetComponent<UIButton>();
		_resurrectPatch = base.transform.Find("ResurrectPatch").gameObject;
		_resurrectPatch.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Without enough gold, the click closes the dialog and opens the shop's gold tab for this
	/// power-up. Otherwise it plays a "+1" effect that rises 70 units over 1 second, fades its text
	/// in over 0.2 s and out after 0.75 s, and is destroyed at 1.1 s. It then removes the cost,
	/// adds one to the counter, raises the power-up event and rechecks affordability.
	/// </summary>
	public void PowerupBuyButtonOnClick()
	{
		if (!_canBuy) {
			_isShowing = false;
			Hide();
			EventData eventData = new EventData("OnOpenFormNeededEvent");
			eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
			eventData.Data["tab"] = "gold";
			eventData.Data["powerup"] = _powerupType;
			Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
			return;
		}
		MusicManager.playSound("buy_item_from_shop");
		if (_popupPrefab == null) {
			_popupPrefab = Resources.Load("Prefabs/UI/powerup_buy/PowerupBuyPlus1Anim", typeof(GameObject)) as GameObject;
		}
		GameObject effect = Object.Instantiate(_popupPrefab, base.transform.position, base.transform.rotation) as GameObject;
		effect.transform.SetParent(base.transform.parent, false);
		Vector3 startPosition = _effectsPoses[_powerupType];
		effect.transform.localPosition = startPosition;
		GameObject effectText = effect.transform.Find("Text").gameObject;
		LeanTween.moveLocal(effect, startPosition + BUY_POWERUP_EFFECT_DISTANCE, 1f).setEase(LeanTweenType.easeOutQuad);
		LeanTween.textAlpha(effectText.GetComponent<RectTransform>(), 1f, 0.2f);
		LeanTween.textAlpha(effectText.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);
		Object.Destroy(effect, 1.1f);
		Singleton<GameManager>.Instance.Settings.User.RemoveGold(_cost);
		int count = Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[_powerupType];
		count++;
		Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[_powerupType] = count;
		EventData powerUpEvent = new EventData("OnPowerUpChangedEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(powerUpEvent);
		UpdateBuyButton();
		// A "one_boots" opening closes the dialog after a single purchase.
		if (_oneBoots) {
			ButtonCloseOnClick();
		}
	}

	private void UpdateBuyButton()
	{
		if (_cost <= Singleton<GameManager>.Instance.Settings.User.GetGoldCount()) {
			_costText.color = Color.white;
			_canBuy = true;
			_powerupBuyButton.Enable();
		} else {
			_costText.color = Color.red;
			_canBuy = false;
		}
	}

	public void ButtonCloseOnClick()
	{
		_isShowing = false;
		Hide();
		if (!string.IsNullOrEmpty(_fromScreen) && _fromScreen == "resurrect") {
			// Invoke calls the method by name, so the string must match CallResurrectWindow; the
			// delay lets this dialog's hide tween finish first.
			Invoke("CallResurrectWindow", UIConsts.SHOW_TWEEN_TIME);
		}
	}

	private void CallResurrectWindow()
	{
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.RESURRECT_WINDOW;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	/// <summary>
	/// Opens the gold shop with Boots and the resurrect_patch flag set, whatever power-up is
	/// currently shown.
	/// </summary>
	public void ButtonBuyGoldOnClick()
	{
		_isShowing = false;
		Hide();
		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.SHOP;
		eventData.Data["tab"] = "gold";
		eventData.Data["powerup"] = GameData.PowerUpType.Boots;
		eventData.Data["resurrect_patch"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}
}
