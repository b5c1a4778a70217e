/*
 * Plays the child Outro component whenever this form is opened; Awake looks that component up
 * once.
 */
using UnityEngine;

public class OutroUIController : BaseUIController
{
    private Outro _outro;

	protected override void Awake ()
    {    		
        base.Awake();

        _outro = transform.Find("Outro").GetComponent<Outro>();
	}   

    public override bool OpenForm(EventData e)
    {
        _outro.Play();

        return true;
    }

    public override void ReInit()
    {
        base.ReInit();       
    }
}
