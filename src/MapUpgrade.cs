/*
 * Switches a map decoration between a locked and an unlocked look: objects in _uObjects are
 * visible when unlocked, and those in _dObjects when locked. InitUpgrade collects both groups by
 * child name and calls UpdateState, which applies the saved upgrade progress instantly through
 * UnlockForce or LockForce. Unlock is the animated path. It stores progress 1 in the settings,
 * fades the groups, spawns a masked particle effect for each unlocked object and reports the
 * unlock to the MapScript on the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapUpgrade : MonoBehaviour
{
    private List<GameObject> _uObjects;
    private List<GameObject> _dObjects;


    protected float _overSpeed;
    protected bool _canBeClicked;
    protected string _pointId = string.Empty;
 

    public bool IsUpgarde
    {
        get;set;
    }

    public string Id
    {
        get;set;
    }

    public int State
    {
        get;set;
    }

    //*************************************************************************
    //              Update
    //*************************************************************************    
#region Update
    public void InitUpgrade(UpgradeItemData uData)
    {
        _uObjects = new List<GameObject>();
        _dObjects = new List<GameObject>();

        Id = uData.Id;
        IsUpgarde = uData.IsUpgrade;
        // State stays -1 until UpdateState reads the stored progress.
        State = -1;

        for (int i = 0; i < uData.DSprites.Count; i++)
        {
            // Each sprite name must match a child path under this transform, or Find returns null
            // and .gameObject throws.
            GameObject dObject = transform.Find(uData.DSprites[i].Name).gameObject;
            _dObjects.Add(dObject);
        }


        for (int i = 0; i < uData.USprites.Count; i++)
        {
            GameObject uObject = transform.Find(uData.USprites[i].Name).gameObject;
            _uObjects.Add(uObject);
        }

        UpdateState();
    }

    public void UpdateState()
    {
        int progress = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(Id);

        // Progress 1 unlocks, while 0 and every other value lock. With 0, State ends at 0; with
        // any other value it keeps the -1 that LockForce sets.
        if (progress == 1)
        {
            UnlockForce();
        }
        else if (progress == 0)
        {
            LockForce();
            State = 0;
        }
        else
        {
            LockForce();
        }
    }

    /// <summary>
    /// The lists are created in InitUpgrade, so these adders need it to run first. An added object
    /// in this group starts fully transparent, whatever State is.
    /// </summary>
    public void AddUObject(GameObject obj)
    {
        _uObjects.Add(obj);
        Helpers.SetAlpha(obj, 0f);
    }

    public void AddDObject(GameObject obj)
    {
        _dObjects.Add(obj);
    }
#endregion

    //*************************************************************************
    //                  Show/Hide    
    //*************************************************************************
#region ShowHide    
    public void UnlockForce()
    {
        State = 1;
        for (int i = 0; i < _uObjects.Count; i++)
        {
            Helpers.SetAlpha(_uObjects[i], 1f);
            // Only direct children are touched. Each child's alpha follows its parent, and any
            // ParticleSystem on a child plays when shown and stops when hidden.
            foreach (Transform child in _uObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 1f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Play();
                }
            }
        }

        for (int i = 0; i < _dObjects.Count; i++)
        {
            Helpers.SetAlpha(_dObjects[i], 0f);
            foreach (Transform child in _dObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 0f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Stop();
                }
            }
        }
    }

    public void LockForce()
    {
        State = -1;
        for (int i = 0; i < _uObjects.Count; i++)
        {
            Helpers.SetAlpha(_uObjects[i], 0f);
            foreach (Transform child in _uObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 0f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Stop();
                }
            }
        }

        for (int i = 0; i < _dObjects.Count; i++)
        {
            Helpers.SetAlpha(_dObjects[i], 1f);
            foreach (Transform child in _dObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 1f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Play();
                }
            }
        }
    }

    public void UnlockWithDelay(float delay)
    {
        // Invoke calls the method by name, so Unlock must keep its name.
        Invoke("Unlock", delay);
    }

    public void Unlock()
    {
        State = 1;
        MusicManager.playSound ("unlock_upgrade");
        // Progress is written at once, before the fades of length UNLOCK_UPGRADE_SPEED run.
        Singleton<GameManager>.Instance.Settings.SetUpgradeProgress(Id, 1);
        for (int i = 0; i < _uObjects.Count; i++)
        {
            // The parent fades in while its children switch to full alpha instantly.
            LeanTween.alpha(_uObjects[i], 1f, MapConsts.UNLOCK_UPGRADE_SPEED);
            foreach (Transform child in _uObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 1f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Play();
                }
            }

            GameObject mup = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Map/upgrades/MapUpgrades"));
            mup.transform.SetParent(_uObjects[i].transform.parent);
            mup.transform.SetAsLastSibling();
            // The effect goes under the same parent, at the object's x and y and at z -7.
            mup.transform.position = new Vector3(_uObjects[i].transform.position.x, 
                                                 _uObjects[i].transform.position.y, 
                                                -7f);
            MaskedParticles mp = mup.GetComponent<MaskedParticles>();
            mp.ParentObject = mup;

            // BoatUpgrade and WindmillUpgrade take their mask from a child named 'Boat' or 'Base';
            // every other object uses its own SpriteRenderer.
            if (_uObjects[i].name == "BoatUpgrade")
            {
                mp.Mask = _uObjects[i].transform.Find("Boat").GetComponent<SpriteRenderer>().sprite;
            }
            else if (_uObjects[i].name == "WindmillUpgrade")
            {
                mp.Mask = _uObjects[i].transform.Find("Base").GetComponent<SpriteRenderer>().sprite;
            }
            else
            {
                mp.Mask = _uObjects[i].GetComponent<SpriteRenderer>().sprite;
            }
               

            // The effect plays for 2 seconds and then destroys itself.
            mp.DestroyOnComplete = true;
            mp.PlayTime = 2f;
            mp.Init();
            mp.Play();
        }

        for (int i = 0; i < _dObjects.Count; i++)
        {
            LeanTween.alpha(_dObjects[i], 0f, MapConsts.UNLOCK_UPGRADE_SPEED);
            foreach (Transform child in _dObjects[i].transform)
            {
                Helpers.SetAlpha(child.gameObject, 0f);
                ParticleSystem ps = child.GetComponent<ParticleSystem>();
                if (ps)
                {
                    ps.Stop();
                }
            }
        }

        // The MapScript is notified with this upgrade's Id under the key 'upgrade'.
        EventData eData = new EventData("OnUpgradeUnlockedEvent");
        eData.Data["upgrade"] = Id;
        Camera.main.transform.GetComponent<MapScript>().OnUpgradeUnlocked(eData);
    }

#endregion

}
