/*
 * Credits screen controller: Start runs the base re-initialisation, then initialises the script on
 * the child "Credits" object. Show and Hide move the panel between the two UI positions and switch
 * the shared UICanvas pixel-perfect flag in opposite directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsUIController : BaseUIController
{
	#region Unity Methods

	// Use this for initialization
	void Start () 
	{
		ReInit();
		transform.Find("Credits").GetComponent<CreditsScript>().InitCredits();
	}
	
	#endregion

	public override void Show()
	{
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.STOP_POSITION;
	}

	public override void Hide()
	{
		gameObject.GetComponent<RectTransform>().anchoredPosition3D = UIConsts.START_POSITION;
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = true;
	}

	#region Unity Methods



	// Update is called once per frame
	void Update () 
	{
		// Runs every frame while this object is active, passing a fixed 1f.
		Singleton<GameManager>.Instance.Settings.UpdateHorseMeters(1f);
	}
	
	#endregion

	#region Public methods

	public override void ReInit()
	{
		base.ReInit();
	}

	#endregion
}
