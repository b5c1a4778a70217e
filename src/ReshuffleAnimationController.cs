/*
 * Shows the reshuffle text for a fixed time. Show starts a coroutine that calls the base Show,
 * waits two seconds and then hides the form again.
 */
using UnityEngine;
using System.Collections;

public class ReshuffleAnimationController : BaseUIController
{
    public override bool OpenForm(EventData e)
    {
        return true;
    }

    private void Enable()
    {
    }

    private void Disable()
    {
    }

    void Show()
    {
        StartCoroutine(AnimateReshuffleText());
    }

    /// <summary>
    /// Each call of Show starts its own coroutine, so two calls within two seconds issue two Hide
    /// calls.
    /// </summary>
    IEnumerator AnimateReshuffleText()
    {
        base.Show();

        yield return new WaitForSeconds(2f);

        Hide();
    }

    // Use this for initialization
    private void Start()
    {
        ReInit();
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {

    }

    public override void ReInit()
    {
        base.ReInit();
    }
}
