/*
 * Gives this object's TrailRenderer its own copy of SourceMaterial at Start, so changes to it
 * reach no other users, and destroys that copy on destroy.
 */
using UnityEngine;

public class UniqueTrailMaterial : MonoBehaviour
{
    public Material SourceMaterial;
    private Material _clonedMaterial;

    private void Start()
    {
        _clonedMaterial = Instantiate(SourceMaterial);
        GetComponent<TrailRenderer>().material = _clonedMaterial;
    }

    private void OnDestroy()
    {
        Destroy(_clonedMaterial);
        _clonedMaterial = null;
    }
}
