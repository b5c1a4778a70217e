/*
 * Shakes the object by moving it to a random local position within plus or minus strength on x and
 * y on every tween update for the given time, then snaps it back to zero. Each call first cancels
 * any tween already running on the object.
 */
using UnityEngine;

public class MatchBoardShaker : MonoBehaviour
{

    public void ShakeBoard(float strength, float time)
    {
        LeanTween.cancel(this.gameObject);
        LeanTween.value(this.gameObject, 0, time, time).setOnUpdate((float val) =>
        {
            this.transform.localPosition = new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength));
        }).setOnComplete(() =>
        {
            this.transform.localPosition = Vector3.zero;
        });
    }
}
