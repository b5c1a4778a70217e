/*
 * Fills the attached Text with the localized TextId string, replacing {ct} with the localized
 * click text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorTextChanger : MonoBehaviour
{

	public string TextId;

	// Use this for initialization
	void Start()
	{
		string text = Localer.GetText(TextId);
		text = text.Replace("{ct}", Localer.GetText("click"));
		transform.GetComponent<Text>().text = text;
	}

}
