/*
 * Initialises the viewer and, half a second later, requests the dialogue named in the inspector.
 */
using UnityEngine;

public class TestDialogsScript : MonoBehaviour
{
	public DialogsViewer m_Viewer;
	
	public string m_dialogsName = "dialog_1";
	
	private void Update () {
		
	}
	
	// Use this for initialization
	void Start ()
	{		
		m_Viewer.InitDialogsViewer();
		
		Invoke("ShowDialog", 0.5f);
	}
	
	protected void ShowDialog()
	{
		m_Viewer.TryShowDialogue(m_dialogsName);
	}
}
