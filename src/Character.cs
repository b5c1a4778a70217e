/*
 * Shows one speaking character through portrait images, fading in at most one at a time by index
 * or by name via m_PortraitsNames, plus a single speech bubble that the first ShowText creates and
 * later calls reuse. InitCharacter must run first, since it finds the BubblePlace child the bubble
 * is attached to. Flip mirrors the character and any bubble, and it remembers the state so a
 * bubble created later is mirrored too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour
{
	public const float CHANGE_SPEED = 0.3f;

	public GameObject m_SmallBubblePrefab;
	public GameObject m_BigBubblePrefab;
	public GameObject m_TripleDotsPrefab;
	public Transform m_bubblePlace = null;

	protected int m_currentPortraitId;

	public List<Image> m_Portraits = new List<Image>();
	public List <GameObject> m_AwailableBubbles = new List<GameObject>();
	public List<string> m_PortraitsNames = new List<string>();
	protected DialogBubble m_Bubble = null;

	public Vector2 m_dXdY = new Vector2(0, 0);

	public string m_name = string.Empty;

	protected bool m_fliped = false;

	public void InitCharacter(string portrait)
	{
		m_bubblePlace = transform.Find("BubblePlace");
		SetPortraitForce(portrait, true);
	}

	/// <summary>
	/// Returns the first matching index, or -1 when no name matches.
	/// </summary>
	public int GetIdByName(string name)
	{
		for (int i = 0; i < m_PortraitsNames.Count; i++)
		{
			if (m_PortraitsNames[i] == name)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Hides every portrait instantly, then shows the chosen one unless hide is true; when hide is
	/// false, an id outside the list throws.
	/// </summary>
	public void SetPortraitForce(int id, bool hide)
	{
		m_currentPortraitId = id;

		for (int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0, 0, false);
		}

		if (hide == false)
		{
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, 0, false);
		}
	}

	public void SetPortraitForce(string name, bool hide)
	{
		int portraitId = GetIdByName(name);

		SetPortraitForce(portraitId, hide);
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1);
		if (m_Bubble != null)
		{
			m_Bubble.Flip();
		}

		m_fliped = !m_fliped;
	}

	/// <summary>
	/// Cross-fades over CHANGE_SPEED; an id of -1, as an unknown name gives, fades the current
	/// portrait out and shows none.
	/// </summary>
	public void ChangePortrait(int id)
	{
		if (m_currentPortraitId >= 0)
		{
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(0, CHANGE_SPEED, false);
		}

		m_currentPortraitId = id;

		if (m_currentPortraitId >= 0)
		{
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, CHANGE_SPEED, false);
		}
	}

	public void ChangePortrait(string name)
	{
		int portraitId = GetIdByName(name);

		ChangePortrait(portraitId);
	}

	public void HideCharacterForce()
	{
		for (int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0, 0, false);
		}

		if (m_Bubble != null)
		{
			m_Bubble.HideBubbleForce();
		}
	}

	public void HideCharacter()
	{
        for (int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0, CHANGE_SPEED, false);
		}

		if (m_Bubble != null)
		{
			m_Bubble.HideBubble();
		}
	}

	/// <summary>
	/// Returns true only if a visible bubble was actually hidden.
	/// </summary>
	public bool HideBubble()
	{
		if (m_Bubble != null && m_Bubble.IsShowing() == true)
		{
			m_Bubble.HideBubble();
			return true;
		}
		return false;
	}

	public void ShowCharacter()
	{
		m_Portraits[m_currentPortraitId].CrossFadeAlpha(1, CHANGE_SPEED, false);
	}

	/// <summary>
	/// Creates the bubble only once; bubbleSize becomes the object's name, while the big bubble
	/// prefab is the one instantiated.
	/// </summary>
	protected void CreateBubble(string bubbleSize)
	{
		if (m_Bubble != null)
			return;

		GameObject bubbleInstance = null;
		bubbleInstance = Instantiate(m_BigBubblePrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

		bubbleInstance.name = bubbleSize;
		m_Bubble = bubbleInstance.GetComponent<DialogBubble>();
		m_Bubble.InitBubble();

		if (m_fliped == true)
		{
			m_Bubble.Flip();
		}

		m_Bubble.transform.SetParent(m_bubblePlace, true);
		m_Bubble.transform.localScale = new Vector3(1, 1, 1);
		m_Bubble.transform.localPosition = new Vector3(0, 0, 0);
		// Moving the bubble place after its siblings draws the bubble on top.
		m_bubblePlace.SetAsLastSibling();
	}

	public bool IsBubbleShowing()
	{
		if (m_Bubble == null)
		{
			return false;
		}

		return m_Bubble.IsShowing();
	}

	public void ShowText(string realText, string bubbleSize)
	{
		CreateBubble(bubbleSize);
		// The bubble's coroutine runs on this character, so it stops if this object is
		// deactivated.
		StartCoroutine(m_Bubble.ShowText(realText));
	}
	void Start()
	{

	}

	void Update()
	{

	}
}
