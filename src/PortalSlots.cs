/*
 * Holds gem images in a fixed list of slot objects, where a slot is free when it has no children.
 * AttachGem creates a gem at the collected cell's position and tweens it into the first free slot
 * over 1 s. AttachGemFromLoad places the gem there at once, with the same final offset and scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class PortalSlots : MonoBehaviour
{
    public List<GameObject> Slots = new List<GameObject>();

    void Start()
    {

    }

    private GameObject GetFreeSlot()
    {
        foreach (GameObject go in Slots)
        {
            // Slots are scanned in list order, so gems fill them front to back.
            if (go.transform.childCount == 0)
                return go;
        }
        return null;
    }

    public void AttachGem(Cell gemCell)
    {
        GameObject freeSlot = GetFreeSlot();

        // Создаем анимашку для изображения драгоценности
        GameObject animGem = MatchAnimFabrik.InstantiateChipObject(gemCell.ChipType, freeSlot);
        var sr = animGem.GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        // Sorting layer Obstacles_2 with order 20000 draws the gem over sprites with lower orders
        // in that layer.
        sr.sortingOrder = 20000;  
        Vector3 gemPos = gemCell.gameObject.transform.position;
        Vector3 slotPos = freeSlot.transform.position;
        // The local position is set to the world-space offset from the slot to the cell, so the
        // tween begins from the cell's place.
        animGem.transform.localPosition = gemPos - slotPos;

        // Двигаем к ячейке
        LeanTween.moveLocal(animGem, new Vector3(-0.01f, +0.03f, 0.0f), 1.0f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(animGem, new Vector3(0.6f, 0.6f, 0.0f), 1.0f);
    }

    public void AttachGemFromLoad(int gemType)
    {
        GameObject freeSlot = GetFreeSlot();

        // Создаем анимашку для изображения драгоценности
        GameObject animGem = MatchAnimFabrik.InstantiateChipObject(gemType, freeSlot);
        var sr = animGem.GetComponent<SpriteRenderer>();
        sr.sortingLayerName = "Obstacles_2";
        sr.sortingOrder = 20000;
        animGem.transform.localPosition = new Vector3(-0.01f, +0.03f, 0.0f);
        animGem.transform.localScale = new Vector3(0.6f, 0.6f, 0.0f);
    }
}
