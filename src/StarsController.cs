/*
 * Animates the stars earned at the end of a level. Start hides all three stars. PlayStars reads
 * the three score thresholds, finds the three target bubbles beside this object, fills the star
 * popups, and schedules one fly-in per earned star. Each PlayStar fades its star in while it
 * shrinks from ten times its size and drops from above into place, and CreateEffect adds a burst,
 * a pulse and a sound when it lands.
 */
using UnityEngine;
using System.Collections.Generic;

public class StarsController : MonoBehaviour
{
	private const float STAR_ANIM_ALL_TIME = 0.35f;
	private const float STAR_ANIM_EXTRA_DELAY = 0.3f;
	private const float STAR_ANIM_SCALE_PART = 1;
	private const float STAR_ANIM_OPACITY_PART = 0.3f;

	public List<GameObject> Stars;
	public List<GameObject> StarsPopups;

	public GameObject EffectPrefab;

	
    private List<int>             _pointsForStars;
    private List<GameObject>      _targetScorePopups;
	
	void Start()
	{
		for (int i = 0; i < 3; i++)
		{
			Stars[i].SetActive(false);
		}
	}

	public void PlayStars(int starsCount)
	{
        _pointsForStars = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            _pointsForStars.Add(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i]);
        }

        _targetScorePopups = new List<GameObject>();
        for (int i = 1; i < 4; i++)
        {
            _targetScorePopups.Add(transform.parent.Find("PlayWindowBubble_" + i).gameObject);
        }
        
        UpdateStarsPopups(starsCount);

		// Stars start 0.65 s apart (a 0.35 s animation plus a 0.3 s pause); with three stars they
		// begin at 0.5, 1.15 and 1.8 s.
		float delay = 0.5f;
		for (int i = 0; i < starsCount; i++)
		{
			// A per-iteration copy is captured because the lambda runs later, after the loop
			// variable has moved on.
			int ii = i;
			LeanTween.delayedCall(delay, () =>
			                 {
				PlayStar(ii);
			});
			
			delay += STAR_ANIM_ALL_TIME + STAR_ANIM_EXTRA_DELAY;
		}
	}
	
	private void PlayStar(int starNumber)
	{
		GameObject starObject = Stars[starNumber];
		if (starObject == null)
		{
			return;
		}
		
		starObject.SetActive(true);
		
		CanvasGroup starCanvasGroup = starObject.GetComponent<CanvasGroup>();
		starCanvasGroup.alpha = 0;
		// The fade time is 0.3 of the 0.35 s animation, about 0.105 s, so the star is opaque early
		// in its flight.
		float aaa = 1 * STAR_ANIM_OPACITY_PART * (STAR_ANIM_ALL_TIME);
		
		Helpers.FadeInCanvasGroup(starObject, starCanvasGroup, aaa, true);
		
		Vector3 pos = starObject.transform.localScale;
		starObject.transform.localScale = new Vector3(pos.x*10, pos.y*10, 1);
		
		float nmmm = STAR_ANIM_ALL_TIME*(STAR_ANIM_SCALE_PART);
		LeanTween.scale(starObject, pos, nmmm).setOnComplete( () =>
		        {
		            CreateEffect(starNumber);
		});
		
		Vector3 currentModelPos = starObject.transform.localPosition;
		Vector3 pos1 = currentModelPos;
		// Stars start 1200 units above their rest spot; the outer stars also start 800 units to
		// the left or right, so they arrive diagonally.
		pos1.y += 1200;
		if (starNumber == 0) {
			pos1.x -= 800;
		}
		else if (starNumber == 2) {
            pos1.x += 800;                       
        }
		starObject.transform.localPosition = pos1;
		LeanTween.moveLocal(starObject, currentModelPos, nmmm);
	}


	/// <summary>
	/// All three popups get their threshold text whatever starsCount is. The target bubbles are
	/// hidden in both cases, and the star popup triggers are enabled only for a three-star result.
	/// </summary>
	private void UpdateStarsPopups(int starsCount)
	{		
        int i = 0;
        for (i = 0; i < starsCount; i++)
        {
            StarsPopups[i].GetComponent<PopupTrigger>().SetText(_pointsForStars[i] + " " + Localer.GetText("pts"));
        }
        for (int j = i; j < 3; j++)
        {
            (StarsPopups[j].GetComponent<PopupTrigger>()).SetText(_pointsForStars[j] + " " + Localer.GetText("pts"));
        }
        if (starsCount >= 3)
        {
            for (int j = 0; j < _targetScorePopups.Count; j++)
            {
                _targetScorePopups[j].SetActive(false);
                StarsPopups[j].GetComponent<PopupTrigger>().enabled = true;
            }
        }
        else
        {
            for (int j = 0; j < _targetScorePopups.Count; j++)
            {
                _targetScorePopups[j].SetActive(false);
            }
        }
		
	}
	
	private void CreateEffect(int starNumber)
    {
        GameObject effect = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        effect.transform.SetParent(Stars[starNumber].transform);
        effect.transform.localScale = new Vector3(3, 3, 1);
        effect.transform.localPosition = new Vector3(0, 0, 0);
        // The burst is removed after 4 s while the star pulses to 1.2 twice and the sound star1,
        // star2 or star3 plays.
        Destroy(effect, 4);
        LeanTween.scale(Stars[starNumber], 
		                new Vector3(1.2f, 1.2f, 1), 
		                0.1f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);
        MusicManager.playSound("star" + (starNumber + 1));
    }
}
