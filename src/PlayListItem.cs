/*
 * Draws one leaderboard row and remembers the entry it shows by UniqueId, along with its place and
 * whether it is the player. InitItem fills the row from a full entry. InitItemDynamic later finds
 * the same UniqueId in a new list to update the place and, for other players, the points. The
 * player's points are left to SetPointsTextForce.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayListItem : MonoBehaviour
{
	public int UniqueId{ get; set;}

    public Image Avatar;
    public Image Highlight;
    public Sprite DarkHighlight;
    public Text NameText;
    public Text PlaceText;
    public Text PointsText;
    public GameObject EnvelopeButton;

	bool _isUser;
    int _place;

    public List<Sprite> Avatars;

	public bool IsUser()
	{
		return _isUser;
	}

    public virtual void InitItem(LeaderboardData data, int place)
    {
        UniqueId = data.UniqueId;
        // AvatarId indexes Avatars directly, so it must be below the list's count.
        Avatar.sprite = Avatars[data.AvatarId];

        NameText.text = data.Name;

        _place = data.Place;
        PlaceText.text = data.Place.ToString();
        PointsText.text = data.Points.ToString();


        _isUser = data.IsPlayer;
    }

    public int GetPlace()
    {
        return _place;
    }

    public virtual void InitItemDynamic(List<LeaderboardData> datas)
    {
        for (int i = 0; i < datas.Count; i++)
        {
            if (UniqueId == datas[i].UniqueId)
            {
                _place = datas[i].Place;
                PlaceText.text = datas[i].Place.ToString();
                // The player's points are skipped here so a higher live score already shown by
                // SetPointsTextForce is not overwritten.
                if(!_isUser)
                {
                    PointsText.text = datas[i].Points.ToString();
                }
                break;
            }
        }
    }

    public void SetPointsTextForce(int points)
    {
        if(_isUser)
        {
            // Parses the shown text, so that text must hold a plain integer. The shown value is
            // only ever raised, never lowered.
            int pointsText = int.Parse(PointsText.text);
            if (pointsText < points)
                PointsText.text = points.ToString();
        }
    }

    public virtual void DisableItem(int place)
    {
        NameText.text = string.Empty;
        PlaceText.text = place.ToString();
        PointsText.text = string.Empty;
        Highlight.gameObject.SetActive(false);
    }

    /// <summary>
    /// The highlight is shown only on the player's row. A repaint turns the text white and swaps in
    /// DarkHighlight on every row.
    /// </summary>
    public void UpdateHighlight(int heartsCount, bool needRepaint = false)
    {
        if (_isUser)
        {
            Highlight.gameObject.SetActive(true);
            if (needRepaint)
            {
                PaintWhite();
            }
        }
        else
        {
            Highlight.gameObject.SetActive(false);
            if (needRepaint)
            {
                PaintWhite();
            }
        }
        UpdateEnvelope(heartsCount);
    }

    /// <summary>
    /// The envelope button is hidden whatever heartsCount is.
    /// </summary>
    public void UpdateEnvelope(int heartsCount)
    {
        EnvelopeButton.SetActive(false);
    }

    void PaintBlack()
    {
        NameText.color = Color.black;
        PlaceText.color = Color.black;
        PointsText.color = Color.black;
    }

    void PaintWhite()
    {
        NameText.color = Color.white;
        PlaceText.color = Color.white;
        PointsText.color = Color.white;
        Highlight.sprite = DarkHighlight;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Start()
    {

    }
}
