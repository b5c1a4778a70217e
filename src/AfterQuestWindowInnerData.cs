/*
 * Fills the reward panel shown after a quest, a blacksmith craft or a slot machine result. It
 * picks an icon sprite, a localized name and a localized description for a reward type, and for
 * gold it also credits the user. The two Init overloads turn a quest key or a crafted item type
 * into a reward type plus an info string and pass them to InitBase, which does all the work. One
 * of the three Set...Type methods should run before InitBase, because the gold branch checks
 * whether the slot machine icon is active to decide how gold is added. Text keys are built as
 * "reward_descr_" or "reward_name_" plus the enum name, then optional item and plural suffixes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AfterQuestWindowInnerData : MonoBehaviour
{
    /// <summary>
    /// Sprites are picked by fixed position in this list, so reordering it in the inspector changes
    /// which icon each reward shows. Literal indexes go up to 41, and piece icons add an upgrade
    /// level to a base index.
    /// </summary>
    public List<Sprite> RewardSprites;
    /// <summary>
    /// The header icons and captions form three pairs: quest, blacksmith and slot machine. Each
    /// Set...Type method shows exactly one pair and hides the other two.
    /// </summary>
    public GameObject QuestIcon;
    public GameObject BlacksmithIcon;

    public GameObject QuestCaption;

    public GameObject BlacksmithCaption;
    public GameObject SlotMachineIcon;

    public GameObject SlotMachineCaption;

    /// <summary>
    /// The format of rewardInfo depends on the type. Gold and royal commendations use a bare
    /// integer. Power-ups, craft items and resources use "Name" or "Name count" with a single
    /// space. Pieces use a resource word or "powerup". int.Parse throws a FormatException when a
    /// number part is not numeric. The two texts are found by child name, so renaming those
    /// children breaks the lookup.
    /// </summary>
    public void InitBase(GameData.RewardType reward, string rewardInfo)
    {
        var bonusDescriptionText = transform.Find("BonusDescriptionText").GetComponent<Text>();

        var bonusNameText = transform.Find("BonusNameText").GetComponent<Text>();

        // Once every artifact is collected, an artifact reward becomes gold with
        // Consts.REWARD_FOR_ARTIFACT as the amount string, so that constant must parse as an
        // integer. The rewrite happens before the switch, so the gold branch handles it, including
        // crediting the gold.
        if (reward == GameData.RewardType.RT_Artifact && GameManager.Instance.Settings.IsAllArtifactsCollected())
        {
            reward = GameData.RewardType.RT_Gold;
            rewardInfo = Consts.REWARD_FOR_ARTIFACT;
        }
        Sprite rewardImg = null;
        switch (reward)
        {
            case GameData.RewardType.RT_Gold:
                // Gold is credited while the panel is filled, so calling InitBase twice for the
                // same reward adds the gold twice. With the slot machine header shown, AddGold is
                // used; with any other header, AddGoldWithoutMessage is used.
                if (SlotMachineIcon.activeSelf)
                {
                    GameManager.Instance.Settings.User.AddGold(int.Parse(rewardInfo));
                }
                else
                {
                    GameManager.Instance.Settings.User.AddGoldWithoutMessage(int.Parse(rewardInfo));
                }
                rewardImg = RewardSprites[0];
                
                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                int gold = int.Parse(rewardInfo);
                // Amounts above 1 show the number before the plural text, so "25" gives "25 "
                // followed by the plural name. An amount of 1 or less uses the singular text with
                // no number.
                if(gold > 1)
                {
                    bonusNameText.text = gold + " " + Localer.GetText("reward_name_" + reward + "_plural");
                }
                else
                {
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_singular");
                }
                break;
            case GameData.RewardType.RT_Blacksmith:
                rewardImg = RewardSprites[19];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;
            case GameData.RewardType.RT_Live:
                rewardImg = RewardSprites[29];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;
            case GameData.RewardType.RT_PowerUp:
                // For "Fire 3", the power is "Fire" and the count is "3". Only the first token
                // picks the sprite and the text keys.
                string[] powerUps = rewardInfo.Split(' ');
                string power = powerUps[0];
                // For Morningstar, the description's "{0}" becomes the user's Morningstar upgrade
                // level plus 3, so level 2 shows 5.
                if (power == "Morningstar")
                {
                    rewardImg = RewardSprites[23];
                    var text = Localer.GetText("reward_descr_" + reward + "_" + power);
                    bonusDescriptionText.text = text.Replace("{0}", (GameManager.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                }
                else
                {
                    // A power name matching none of these leaves rewardImg null. "Wind" and
                    // "Tornado" share one sprite.
                    if (power == "Boots")
                        rewardImg = RewardSprites[4];
                    else if (power == "Fire")
                        rewardImg = RewardSprites[5];
                    else if (power == "Lightning")
                        rewardImg = RewardSprites[6];
                    else if (power == "Wind" || power == "Tornado")
                        rewardImg = RewardSprites[7];
                    else if (power == "Bomb")
                        rewardImg = RewardSprites[22];
                    bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward + "_" + power);
                }
                
                // With no count token, the plain name key is used. Counts above 1 are shown before
                // the plural text, joined by two spaces. A count of 1 or less uses the singular
                // text alone.
                if (powerUps.Length <= 1)
                {
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + power);
                }
                else
                {
                    int count_powerup = int.Parse(powerUps[1]);
                    if (count_powerup > 1)
                    {
                        bonusNameText.text = count_powerup + "  " + Localer.GetText("reward_name_" + reward + "_" + power + "_plural");
                    }
                    else
                    {
                        bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + power + "_singular");
                    }
                }
                break;

            case GameData.RewardType.RT_CraftItem:
                string[] recipes = rewardInfo.Split(' ');
                string recipe = recipes[0];
                if (recipe == "OilCan")
                    rewardImg = RewardSprites[8];
                else if (recipe == "PhoenixFeather")
                    rewardImg = RewardSprites[1];
                else if (recipe == "Lantern")
                    rewardImg = RewardSprites[9];
                else if (recipe == "GoldKey")
                    rewardImg = RewardSprites[2];
                else if (recipe == "SilverKey")
                    rewardImg = RewardSprites[28];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward + "_" + recipe);

                if (recipes.Length <= 1)
                {
                    // With a single token, rewardInfo equals recipe, so this key matches the one
                    // built from recipe.
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + rewardInfo);
                }
                else
                {
                    int count_recipe = int.Parse(recipes[1]);
                    if (count_recipe > 1)
                    {
                        bonusNameText.text = count_recipe + "  " + Localer.GetText("reward_name_" + reward + "_" + recipe + "_plural");
                    }
                    else
                    {
                        bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + recipe + "_singular");
                    }
                }
                
                break;
            case GameData.RewardType.RT_SlotTocken:
                rewardImg = RewardSprites[3];
                
                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                // The token amount is shown as the raw rewardInfo string, with no parsing and no
                // singular or plural choice.
                bonusNameText.text = rewardInfo + " " + Localer.GetText("reward_name_" + reward);
                
                break;
            case GameData.RewardType.RT_RoyalCommendation:
                rewardImg = RewardSprites[25];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                int rc = int.Parse(rewardInfo);
                if (rc > 1)
                {
                    bonusNameText.text = rc + " " + Localer.GetText("reward_name_" + reward + "_plural");
                }
                else
                {
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_singular");
                }
                break;
            case GameData.RewardType.RT_Artifact:
                // The artifact icon comes from the items atlas, framed by
                // MapQuestsStrategy.NextArtifact rather than by rewardInfo.
                rewardImg = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", MapQuestsStrategy.NextArtifact + ".png");

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_Resource:
                string[] resources = rewardInfo.Split(' ');
                string resource = resources[0];


                if (resource == "food")
                    rewardImg = RewardSprites[39];
                else if (resource == "wood")
                    rewardImg = RewardSprites[40];
                else if (resource == "stone")
                    rewardImg = RewardSprites[41];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward + "_" + resource);

                if (resources.Length <= 1)
                {
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + resource);
                }
                else
                {
                    int count_resource = int.Parse(resources[1]);
                    if (count_resource > 1)
                    {
                        bonusNameText.text = count_resource + "  " + Localer.GetText("reward_name_" + reward + "_" + resource + "_plural");
                    }
                    else
                    {
                        bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + resource + "_singular");
                    }
                }
                break;

            case GameData.RewardType.RT_Piece:
                // Piece sprites start at a base index per kind, offset by that kind's chip upgrade
                // level. For example, food with ChipUpgrades[0] equal to 2 shows
                // RewardSprites[32]. An unlisted rewardInfo leaves the sprite null but is still
                // used to build the text keys.
                if (rewardInfo == "food")
                {
                    int food = GameManager.Instance.Settings.User.ChipUpgrades[0];
                    rewardImg = RewardSprites[30 + food];
                }
                else if (rewardInfo == "wood")
                {
                    int wood = GameManager.Instance.Settings.User.ChipUpgrades[1];
                    rewardImg = RewardSprites[33 + wood];
                }
                else if (rewardInfo == "stone")
                {
                    int stone = GameManager.Instance.Settings.User.ChipUpgrades[2];
                    rewardImg = RewardSprites[36 + stone];
                }
                else if (rewardInfo == "powerup")
                {
                    int instrument = GameManager.Instance.Settings.User.ChipUpgrades[3];
                    rewardImg = RewardSprites[19 + instrument];
                }
                
                string piece_descr = Localer.GetText("reward_descr_" + reward + "_" + rewardInfo);
                // The piece description may contain the placeholder "[horse name]", which is
                // replaced with the user's horse name.
                piece_descr = piece_descr.Replace("[horse name]", GameManager.Instance.Settings.User.HorseName);
                bonusDescriptionText.text = piece_descr;
                bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + rewardInfo);
                break;

            case GameData.RewardType.RT_Map:
                rewardImg = RewardSprites[12];
                
                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_Upgrade:
                // Only a Morningstar upgrade is handled. Any other info leaves the sprite null and
                // both texts holding whatever they showed before.
                if (rewardInfo == "Morningstar")
                {
                    rewardImg = RewardSprites[13];
                    
                    bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward + "_" + rewardInfo);
                    bonusNameText.text = Localer.GetText("reward_name_" + reward + "_" + rewardInfo);
                }
                break;

            case GameData.RewardType.RT_Extractor:
                rewardImg = RewardSprites[14];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_Casino:
                rewardImg = RewardSprites[15];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_DowsingRod:
                rewardImg = RewardSprites[16];
                
                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_Bomb:
                rewardImg = RewardSprites[22];
                
                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_Morningstar:
                rewardImg = RewardSprites[23];
                
                var txt = Localer.GetText("reward_descr_" + reward);
                // The "{0}" placeholder follows the same rule as the Morningstar power-up: the
                // upgrade level plus 3.
                bonusDescriptionText.text = txt.Replace("{0}", (GameManager.Instance.Settings.User.PowerUpsUpgradeLevel[GameData.PowerUpType.Morningstar] + 3).ToString());
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_MorningstarUpgrade:
                rewardImg = RewardSprites[24];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_ShieldGamePiece2:
                // This reuses RewardSprites[25], the same icon as royal commendations.
                rewardImg = RewardSprites[25];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_ShieldGamePiece3:
                rewardImg = RewardSprites[26];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

            case GameData.RewardType.RT_ShieldGamePiece4:
                rewardImg = RewardSprites[27];

                bonusDescriptionText.text = Localer.GetText("reward_descr_" + reward);
                bonusNameText.text = Localer.GetText("reward_name_" + reward);
                break;

        }
        // The image is looked up by child name on every call, and its sprite may be null when the
        // chosen branch set none.
        var rewardImage = transform.Find("RewardImage").GetComponent<Image>();
        rewardImage.sprite = rewardImg;
        rewardImage.SetNativeSize();
        // Large icons are capped at 120 units wide after taking native size. A reward with no icon
        // leaves the sprite null and is not capped.
        if(rewardImage.sprite != null && rewardImage.sprite.rect.width > 120f)
        {
            rewardImage.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 120f);
        }
    }

    public void Init(string quest)
    {
        // The reward type and info come from the quest data stored under this quest id.
        QuestData data = GameManager.Instance.GameData.XMLquestsData[quest];
        GameData.RewardType type = data.Reward;
        string info = data.RewardInfo;

        InitBase(type, info);
    }

    public void Init(GameData.CraftItemType craftedType)
    {
        // Crafted types not mapped below keep RT_Artifact with empty info. They show the
        // NextArtifact icon, or, once all artifacts are collected, become the gold reward handled
        // in InitBase.
        GameData.RewardType type = GameData.RewardType.RT_Artifact;
        string info = string.Empty;

        if (craftedType == GameData.CraftItemType.Bomb)
            type = GameData.RewardType.RT_Bomb;
        else if (craftedType == GameData.CraftItemType.Morningstar)
            type = GameData.RewardType.RT_Morningstar;
        else if (craftedType == GameData.CraftItemType.MorningstarUpgrade)
            type = GameData.RewardType.RT_MorningstarUpgrade;
        else if (craftedType == GameData.CraftItemType.ShieldGamePiece2)
            type = GameData.RewardType.RT_ShieldGamePiece2;
        else if (craftedType == GameData.CraftItemType.ShieldGamePiece3)
            type = GameData.RewardType.RT_ShieldGamePiece3;
        else if (craftedType == GameData.CraftItemType.ShieldGamePiece4)
            type = GameData.RewardType.RT_ShieldGamePiece4;

        InitBase(type, info);
    }

    public void ReInit()
    {
    }
    /// <summary>
    /// With this header, a gold reward is added through AddGoldWithoutMessage.
    /// </summary>
    public void SetBlacksmithType()
    {
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(true);

        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(true);

        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }
    public void SetQuestType()
    {
        QuestIcon.SetActive(true);
        BlacksmithIcon.SetActive(false);

        QuestCaption.SetActive(true);
        BlacksmithCaption.SetActive(false);

        SlotMachineIcon.SetActive(false);
        SlotMachineCaption.SetActive(false);
    }
    /// <summary>
    /// This is the only header mode whose gold reward is added through AddGold.
    /// </summary>
    public void SetSlotMachineType()
    {
        QuestIcon.SetActive(false);
        BlacksmithIcon.SetActive(false);

        QuestCaption.SetActive(false);
        BlacksmithCaption.SetActive(false);

        SlotMachineIcon.SetActive(true);
        SlotMachineCaption.SetActive(true);
    }
}
