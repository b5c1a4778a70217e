/*
 * Forwards a plus-button click to the parent object's PlusButtonOnClick by SendMessage.
 */
using UnityEngine;

public class HorseMeterButtonRedirect : MonoBehaviour 
{
	public virtual void PlusButtonOnClick()
    {
		transform.parent.SendMessage("PlusButtonOnClick");
	}
}
