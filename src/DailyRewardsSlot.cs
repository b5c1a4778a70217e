/*
 * Sets up and runs one day's entry in the daily rewards list. InitSlot must be called after
 * dailyReward is assigned. It finds the named child objects and then fills the texts, the icon and
 * the claim state. A slot that can be claimed gets a sunburst behind its icon and an active
 * ButtonSlot. Clicking the button removes the sunburst, grants the reward to the user settings,
 * records it as collected in DailyRewardsTable, greys the slot out and raises the slot machine
 * bubble update event. Artifact rewards open a separate form after a delay instead of playing the
 * pot popup animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DailyRewardsSlot : MonoBehaviour
{
    public DailyReward dailyReward;

    public Image Icon;

    public Image IconCheck;

    public Text txtAmount;

    public Text txtDay;

    public Sprite[] Icons;

    public GameObject ButtonSlot;

    public GameObject SunburstPrefab;

    private GameObject _sunburst;

    public Sprite PowerUpSprite;

    /// <summary>
    /// Expects the children "Icon", "txtAmount", "txtDay", "IconCheck" and "ButtonSlot" directly
    /// under this slot. Any missing child makes the lookup throw before FillSlot runs.
    /// </summary>
    public void InitSlot()
    {
        Icon = transform.Find("Icon").GetComponent<Image>();
        txtAmount = transform.Find("txtAmount").GetComponent<Text>();
        txtDay = transform.Find("txtDay").GetComponent<Text>();
        IconCheck = transform.Find("IconCheck").GetComponent<Image>();
        ButtonSlot = transform.Find("ButtonSlot").gameObject;
        FillSlot();
    }

    private void FillSlot()
    {
        // An amount of 1 uses the singular key "<RewardType>_descr1". Any other amount is shown as
        // the number followed by "<RewardType>_descr2", so 50 gold reads "50 " plus the text for
        // "DRT_Gold_descr2".
        if (dailyReward.Amount == 1)
        {
            txtAmount.text = Localer.GetText(dailyReward.RewardType.ToString() + "_descr1");
        } else {
            txtAmount.text = dailyReward.Amount.ToString() + " " + Localer.GetText(dailyReward.RewardType.ToString() + "_descr2");
        }
        txtDay.text = dailyReward.DayNum.ToString();

        // The check mark and the claim button start hidden. Only the Collected states below turn
        // them back on.
        IconCheck.enabled = false;

        ButtonSlot.SetActive(false);

        // Collected holds 1 for already taken and 0 for ready to claim. It holds -1 for a day the
        // player has not reached yet.
        if (dailyReward.Collected == 1) {
            IconCheck.enabled = true;
            GreyOut();
        }
        else if (dailyReward.Collected == 0) {
            CreateSunburst();
        }
        else if (dailyReward.Collected == -1) {
            // A day counts as reached once its 1-based DayNum is no greater than the user's
            // gameDayCount. For example, with gameDayCount 3, days 1 to 3 become claimable and day
            // 4 stays locked.
            bool bshowsunbirst = dailyReward.DayNum <= Singleton<GameManager>.Instance.Settings.User.gameDayCount;
            if (bshowsunbirst) {
                // The table is indexed from zero, so day N is stored at N - 1. Setting the stored
                // state to 0 marks the day as ready to claim.
                Singleton<GameManager>.Instance.Settings.User.DailyRewardsTable[dailyReward.DayNum - 1].Collected = 0;
                CreateSunburst();
            }
        }

        SetIcon();
    }

    /// <summary>
    /// Tints the icon and both texts to half opacity without changing their colour.
    /// </summary>
    private void GreyOut()
    {
        Color _alpha = new Color(1f, 1f, 1f, 0.5f);
        Icon.color = _alpha;
        txtAmount.color = _alpha;
        txtDay.color = _alpha;

    }

    /// <summary>
    /// Makes the claim button clickable and puts the sunburst under this slot. SetAsFirstSibling
    /// makes it render behind the icon and texts.
    /// </summary>
    private void CreateSunburst()
    {
        ButtonSlot.SetActive(true);

        _sunburst = Instantiate(SunburstPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        _sunburst.transform.SetParent(transform);
        _sunburst.transform.SetAsFirstSibling();
        _sunburst.transform.localPosition = Icon.transform.localPosition;
        // Hides the sunburst's own "Image" child, leaving only the effect behind the icon.
        _sunburst.transform.Find("Image").gameObject.SetActive(false);

        // The sunburst is scaled to 0.3 and the icon shrunk to 0.8 while the reward is waiting.
        // ButtonSlotOnClick sets the icon back to full scale.
        _sunburst.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);

    }

    public void ButtonSlotOnClick()
    {
        // Turning the button off at once stops a second click on this slot from granting the
        // reward again.
        ButtonSlot.SetActive(false);

        if (_sunburst != null)
        {
            CanvasGroup le_canvasGroup = _sunburst.GetComponent<CanvasGroup>();
            // Fades the sunburst over 0.5 seconds and destroys it after 1 second, once the fade
            // has had time to finish.
            Helpers.FadeOutCanvasGroup(_sunburst, le_canvasGroup, 0.5f, false);
            Destroy(_sunburst, 1f);
        }

        Icon.transform.localScale = Vector3.one;
        IconCheck.enabled = true;
        CollectDailyReward();
    }

    /// <summary>
    /// Icons is indexed by reward type: gold 0, feather 1, slot token 2, gold key 4, power-ups 5 to
    /// 10 and artifact 11.
    /// </summary>
    private void SetIcon()
    {
        switch (dailyReward.RewardType)
        {
            case GameData.DailyRewardType.DRT_Gold:
                Icon.sprite = Icons[0];
                break;
            case GameData.DailyRewardType.DRT_PhoenixFeather:
                Icon.sprite = Icons[1];
                break;
            case GameData.DailyRewardType.DRT_SlotTocken:
                Icon.sprite = Icons[2];
                break;
            case GameData.DailyRewardType.DRT_GoldKey:
                Icon.sprite = Icons[4];
                break;
            case GameData.DailyRewardType.DRT_PowerUp:
                // The power-up type is only chosen at collection time. So an unclaimed power-up
                // shows the generic PowerUpSprite, and a collected one shows the sprite for the
                // type it rolled.
                if(dailyReward.Collected == 1){
                    switch (dailyReward.PowerUpType)
                    {
                        case GameData.PowerUpType.Bomb:
                            Icon.sprite = Icons[5];
                            break;
                        case GameData.PowerUpType.Boots:
                            Icon.sprite = Icons[6];
                            break;
                        case GameData.PowerUpType.Lightning:
                            Icon.sprite = Icons[7];
                            break;
                        case GameData.PowerUpType.Morningstar:
                            Icon.sprite = Icons[8];
                            break;
                        case GameData.PowerUpType.Tornado:
                            Icon.sprite = Icons[9];
                            break;
                        case GameData.PowerUpType.Fire:
                            Icon.sprite = Icons[10];
                            break;
                    }
                }
                else{
                    Icon.sprite = PowerUpSprite;
                }
                break;
            case GameData.DailyRewardType.DRT_Artifact:
                Icon.sprite = Icons[11];
                break;

        }
    }

    private void CollectDailyReward()
    {
        switch (dailyReward.RewardType)
        {
            case GameData.DailyRewardType.DRT_Gold:
                Singleton<GameManager>.Instance.Settings.User.AddGold(dailyReward.Amount);
                break;
            case GameData.DailyRewardType.DRT_PhoenixFeather:
                Singleton<GameManager>.Instance.Settings.User.Feathers += dailyReward.Amount;
                break;
            case GameData.DailyRewardType.DRT_SlotTocken:
                Singleton<GameManager>.Instance.Settings.User.SlotTokens += dailyReward.Amount;          
                break;
            case GameData.DailyRewardType.DRT_GoldKey:
                Singleton<GameManager>.Instance.Settings.User.AddItem(GameData.ItemType.gold_treasure_chest_key, dailyReward.Amount);
                break;
            case GameData.DailyRewardType.DRT_PowerUp:
                // Candidates are the power-ups whose state is above -1. Bomb is used if none
                // qualify, so the list is never empty when an index is drawn.
                var powerupsList = new List<GameData.PowerUpType>();
                foreach (KeyValuePair<GameData.PowerUpType, int> state in Singleton<GameManager>.Instance.Settings.User.PowerUpsState)
                {
                    if (state.Value > -1)
                    {
                        powerupsList.Add(state.Key);
                    }
                }
                if (powerupsList.Count == 0)
                {
                    powerupsList.Add(GameData.PowerUpType.Bomb);
                }
                // The integer Random.Range excludes its upper bound. With three candidates it
                // returns 0, 1 or 2.
                dailyReward.PowerUpType = powerupsList[UnityEngine.Random.Range(0, powerupsList.Count)];
                // Adds the amount to the chosen power-up's counter. The icon is then switched from
                // the generic sprite to that type's sprite.
                Singleton<GameManager>.Instance.Settings.User.PowerUpCounter[dailyReward.PowerUpType] += dailyReward.Amount;
                switch (dailyReward.PowerUpType)
                {
                     case GameData.PowerUpType.Bomb:
                        Icon.sprite = Icons[5];
                        break;
                    case GameData.PowerUpType.Boots:
                        Icon.sprite = Icons[6];
                        break;
                    case GameData.PowerUpType.Lightning:
                        Icon.sprite = Icons[7];
                        break;
                    case GameData.PowerUpType.Morningstar:
                        Icon.sprite = Icons[8];
                        break;
                    case GameData.PowerUpType.Tornado:
                        Icon.sprite = Icons[9];
                        break;
                    case GameData.PowerUpType.Fire:
                        Icon.sprite = Icons[10];
                        break;
                }
                break;
            case GameData.DailyRewardType.DRT_Artifact:
                // Delays the artifact window by one second. That window hides the rewards panel,
                // so the delay leaves the click response visible first.
                Invoke("ShowArtifactWindow", 1.0f);          
                break;
        }
        MusicManager.playSound("collect_chronicle_rune");
        // Writes the collected state back into the user's table so that the next FillSlot shows
        // the day as taken.
        Singleton<GameManager>.Instance.Settings.User.DailyRewardsTable[dailyReward.DayNum - 1].Collected = 1;
        GreyOut();
        // Artifacts skip the pot popup because their reward is shown in the artifact window.
        if (dailyReward.RewardType != GameData.DailyRewardType.DRT_Artifact)
        {
            ShowAnimation();
        }
        EventData le_needUpdateSlotMachineBubbleEventData = new EventData("OnNeedUpdateSlotMachineBubbleEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnNeedUpdateSlotMachineBubbleEvent(le_needUpdateSlotMachineBubbleEventData);
    }

    /// <summary>
    /// Requires a DailyRewardsUIController on the slot's grandparent. It hides that panel and then
    /// asks for the artifact-collected form, passing a randomly added artifact and the daily
    /// rewards form as the initiator.
    /// </summary>
    private void ShowArtifactWindow()
    {
        (transform.parent.parent).GetComponent<DailyRewardsUIController>().Hide();
        EventData le_openFormData;
        le_openFormData = new EventData("OnOpenFormNeededEvent");
        le_openFormData.Data["form"] = UIConsts.FORM_ID.ARTIFACT_COLLECTED;
        le_openFormData.Data["artifact"] = Singleton<GameManager>.Instance.Settings.User.AddRandomArtefactItem();
        le_openFormData.Data["initiator"] = UIConsts.FORM_ID.DAILY_REWARDS;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(le_openFormData);
    }

    /// <summary>
    /// Loads the pot popup prefab from Resources and centres it on this slot. It then starts its
    /// animation with the current icon's sprite name and the reward amount.
    /// </summary>
    private void ShowAnimation()
    {
        GameObject le_potPopupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/ResourcePotPopup", typeof(GameObject)) as GameObject;
        GameObject le_potPopup = Instantiate(le_potPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        le_potPopup.transform.SetParent(transform, false);
        le_potPopup.transform.localPosition = Vector3.zero;
        le_potPopup.GetComponent<ResourcePotPopup>().StartAnimation(Icon.sprite.name, dailyReward.Amount);
        le_potPopup.GetComponent<ResourcePotPopup>().PotImage.sprite = Icon.sprite;
        le_potPopup.GetComponent<ResourcePotPopup>().PotImage.preserveAspect = true;
    }

}
