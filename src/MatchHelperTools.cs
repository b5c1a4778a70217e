/*
 * Static helpers for the match-3 code: random picks of resource pots and insta chargers, two-way
 * mapping between power-up types and insta items, a rectangle test for board positions, LeanTween
 * fades and a percentage roll. Only GetNeededInstaCharges and IsAnyPowerupUnlocked read game
 * state, through the GameManager singleton; every other helper works solely on its arguments or
 * random values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchHelperTools : MonoBehaviour {

    public static GameData.ItemType GetRandomResourcePot() {
        List<GameData.ItemType> avail = new List<GameData.ItemType>();
        avail.Add(GameData.ItemType.RP_food);
        avail.Add(GameData.ItemType.RP_stone);
        avail.Add(GameData.ItemType.RP_wood);
        // The int overload of Random.Range excludes its maximum, so each of the three pots has an
        // equal one-in-three chance.
        return avail[UnityEngine.Random.Range(0, avail.Count)];
    }

    public static GameData.ItemType GetRandomInstaCharger() {
        List<GameData.ItemType> avail = new List<GameData.ItemType>();
        avail.Add(GameData.ItemType.Insta_jump);
        avail.Add(GameData.ItemType.Insta_bomb);
        avail.Add(GameData.ItemType.Insta_fire);
        avail.Add(GameData.ItemType.Insta_lightning);
        avail.Add(GameData.ItemType.Insta_morningstar);
        avail.Add(GameData.ItemType.Insta_tornado);
        // Same pattern as the pots: each of the six chargers is equally likely.
        return avail[UnityEngine.Random.Range(0, avail.Count)];
    }

    /// <summary>
    /// A power-up counts as unlocked when its state value is 0 or more; each unlocked one whose
    /// counter is below 3 adds its insta item, so a counter of 2 qualifies and 3 does not.
    /// </summary>
    public static List<GameData.ItemType> GetNeededInstaCharges() {
        List<GameData.ItemType> inactives = new List<GameData.ItemType>();
        foreach(KeyValuePair<GameData.PowerUpType, int> powerup in Singleton<GameManager>.Instance.Player.PowerUpsState) {
            if(powerup.Value >= 0) {
                if(Singleton<GameManager>.Instance.Player.PowerUpCounter[powerup.Key] < 3) {
                    inactives.Add(GetInstaForPowerUp(powerup.Key));
                }
            }
        }
        return inactives;
    }

    public static GameData.ItemType GetInstaForPowerUp(GameData.PowerUpType powerup) {
        if(powerup == GameData.PowerUpType.Boots)
            return GameData.ItemType.Insta_jump;
        if(powerup == GameData.PowerUpType.Bomb)
            return GameData.ItemType.Insta_bomb;
        if(powerup == GameData.PowerUpType.Fire)
            return GameData.ItemType.Insta_fire;
        if(powerup == GameData.PowerUpType.Lightning)
            return GameData.ItemType.Insta_lightning;
        if(powerup == GameData.PowerUpType.Morningstar)
            return GameData.ItemType.Insta_morningstar;
        if(powerup == GameData.PowerUpType.Tornado)
            return GameData.ItemType.Insta_tornado;
        // Any type without a matching insta item, including None, falls through to None.
        return GameData.ItemType.None;
    }

    public static GameData.PowerUpType GetPowerUpForInsta(GameData.ItemType insta) {
        if(insta == GameData.ItemType.Insta_jump)
            return GameData.PowerUpType.Boots;
        if(insta == GameData.ItemType.Insta_bomb)
            return GameData.PowerUpType.Bomb;
        if(insta == GameData.ItemType.Insta_fire)
            return GameData.PowerUpType.Fire;
        if(insta == GameData.ItemType.Insta_lightning)
            return GameData.PowerUpType.Lightning;
        if(insta == GameData.ItemType.Insta_morningstar)
            return GameData.PowerUpType.Morningstar;
        if(insta == GameData.ItemType.Insta_tornado)
            return GameData.PowerUpType.Tornado;
        // Inverse of GetInstaForPowerUp; non-insta items map to None.
        return GameData.PowerUpType.None;
    }

    /// <summary>
    /// The rect is packed as (minX, minY, maxX, maxY) with inclusive edges, so point (3,5) lies
    /// inside (0,0,3,5).
    /// </summary>
    public static bool IsPointInRect(BoardPos point, Vector4 rect) {
        return point.x >= rect.x && point.x <= rect.z && point.y >= rect.y && point.y <= rect.w;
    }

    public static LTDescr FadeInCanvasGroup(CanvasGroup group, float time = 1) {
        // Starts from the group's current alpha, so a half-faded group continues from there; the
        // returned descriptor allows chaining.
        return LeanTween.value(group.gameObject, group.alpha, 1, time).setOnUpdate((float val) => { group.alpha = val; });
    }

    public static LTDescr FadeOutCanvasGroup(CanvasGroup group, float time = 1) {
        return LeanTween.value(group.gameObject, group.alpha, 0, time).setOnUpdate((float val) => { group.alpha = val; });
    }

    public static void LeanTweenAlphaRecursive(GameObject obj, float alpha, float time) {
        // Tweens this object, then recurses depth-first so every descendant fades too.
        LeanTween.alpha(obj, alpha, time);
        foreach(Transform child in obj.transform) {
            LeanTweenAlphaRecursive(child.gameObject, alpha, time);
        }
    }

    public static bool IsAnyPowerupUnlocked() {
        foreach(KeyValuePair<GameData.PowerUpType, int> power in Singleton<GameManager>.Instance.Settings.User.PowerUpsState){
            // Returns on the first unlocked entry; an empty state map yields false.
            if(power.Value >= 0)
                return true;
        }
        return false;
    }

    private static readonly System.Random _chanceRandom = new System.Random();

    public static bool GetChance(int percent) {
        // For percent 30 the probability is 0.3; NextDouble is in [0,1), so 0 never succeeds and
        // 100 always does.
        double probability = percent/ 100.0d;
        return _chanceRandom.NextDouble() < probability;
    }

}
