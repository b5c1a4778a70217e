/*
 * Drives the in-level score panel. It listens for score events, adds awarded points to the
 * player's StarPoints, and animates the shown number toward that total while filling three star
 * meters. OnAddScorePoints spawns a floating '+N' popup and a particle that flies along a spline
 * into the panel, then hands off to SetPoints, which tweens from _currentCount to _count and calls
 * SetPointsForce on each step. SetPointsForce redraws the text and star bars and raises a
 * score-text event. Start must run ResetScores before any points arrive, because ResetScores needs
 * StarsObtained and the text reference, and it builds the popup triggers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScoreDock : MonoBehaviour
{
    private const float CHANGE_SPEED = 0.07f;	// сколько сек. меняется по 1 очку
    private const float MAX_TIME = 1.5f;	// Максимум сек. на изменение секок
    
	public GameObject					EffectPrefab;
	
	private Text 						_pointsText;
	/// <summary>
	/// _count is the target total the counter animates toward; _currentCount below is the value
	/// currently on screen and is the tween's start point.
	/// </summary>
	private int	 		 		 		_count        = 0;
	private int 						_currentCount = 0;
	
	/// <summary>
	/// Popups drift 100 units up from their start point during their one-second move.
	/// </summary>
	private static Vector3 			POINTS_POPUP_ANIM_END_OFFSET = new Vector3(0, 100, 0);
	/// <summary>
	/// Added when the event sets useOffset, which moves the popup's start point 30 units up.
	/// </summary>
	private static Vector3 			DOUBLE_POINTS_OFFSET         = new Vector3(0, 30, 0);
	
	/// <summary>
	/// One flag per star, set once that star's meter fills; it stops UpdateStar from redrawing that
	/// star or replaying its effect.
	/// </summary>
	public List<bool>					StarsObtained { get; set; }

	public List<GameObject> 			Masks;
	public List<GameObject> 			Stars;
	public List<GameObject>		 		Glows;
	public List<GameObject> 			Lines;
	/// <summary>
	/// StarsWidths are the full mask widths of the three star meters; LinesStarsWidths are the x
	/// distances the progress line travels across each.
	/// </summary>
	public List<float> 					StarsWidths;
	public List<float> 					LinesStarsWidths;
	
	public List<PopupTrigger>           PopupTriggers { get; set; }
	
	public GameObject                   CaveLevelTextPrefab;
	private GameObject 					_popupPrefab;
	private GameObject 					_popupPrefabParticle;
	
	/// <summary>
	/// Runs the spline moves of the score particles; Update advances it every frame.
	/// </summary>
	private ZActionWorker               _worker;	
	

	
	void Awake()
	{
		_worker = new ZActionWorker();
		
		// The events are reached through the EventManager type itself, so each handler added here
		// is removed again in OnDestroy; otherwise they would keep firing on a destroyed panel.
		EventManager.OnPointsCountChangedEvent 		+= OnPointsCountChanged;
		EventManager.OnAddScorePoints 				+= OnAddScorePoints;
		EventManager.OnNeedPlusCommedationAnimEvent += OnNeedPlusCommedationAnim;
		
		// Both prefabs are loaded once here and cloned for every animated score award.
		_popupPrefab           = Resources.Load("Prefabs/UI/match_3_main_menu/AddScorePointsAnim", typeof(GameObject)) as GameObject;
		_popupPrefabParticle   = Resources.Load("Prefabs/Match3/Board/Effects/ScroreTrail_particle", typeof(GameObject)) as GameObject;
	}
	
	void OnDestroy()
	{
		EventManager.OnPointsCountChangedEvent 		-= OnPointsCountChanged;
		EventManager.OnAddScorePoints 				-= OnAddScorePoints;
		EventManager.OnNeedPlusCommedationAnimEvent -= OnNeedPlusCommedationAnim;		
	}

	/// <summary>
	/// Expects int entries 'points', 'x' and 'y'. 'popuptext' replaces the '+N' label and
	/// 'useOffset' lifts the start point. The mere presence of 'dontneedanim' skips both popup and
	/// particle, but the points are still added.
	/// </summary>
	void OnAddScorePoints(EventData e)
	{
		int points      = (int)e.Data["points"];
		bool dontNeedAnim = e.Data.ContainsKey("dontneedanim");		
		string txtPopup = string.Empty; 
		if (e.Data.ContainsKey("popuptext"))
		{
			txtPopup    = (string)e.Data["popuptext"];
		}
		Vector3 pos     = new Vector2((int)e.Data["x"], (int)e.Data["y"]);
		bool useOffset = false;
		if (e.Data.ContainsKey("useOffset"))
		{
			useOffset = (bool)e.Data["useOffset"];
		}
		
		// Turns a top-left, y-down point into coordinates centred on the design resolution: with
		// width W and height H, (x, y) becomes (x - W/2, H/2 - y), so (0, 0) lands at (-W/2, H/2).
		pos.y *= -1;
		pos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
		pos.y += UIConsts.DESIGN_RESOLUTION.y / 2;
		if (useOffset)
		{
			pos += DOUBLE_POINTS_OFFSET;
		}
		
		GameObject popup = null;
		Text 	   text  = null;
		GameObject textObject = null;
		if (dontNeedAnim == false)
		{
			// The popup is parented to the panel's grandparent and keeps its local position in
			// that frame; its text starts fully transparent and is faded in further down.
			popup = Instantiate(_popupPrefab, transform.position, transform.rotation)
				as GameObject;
			popup.transform.SetParent(transform.parent.transform.parent, false);
			popup.transform.localPosition = pos;
			
			textObject = popup.transform.Find("Text").gameObject;
			text = textObject.GetComponent<Text>();
			if (txtPopup == string.Empty)
			{
				text.text    = string.Format("+{0}", points);
			}
			else
			{
				text.text    = txtPopup;
			}
			Color c = text.color;
			c.a = 0;
			text.color = c;
		}
		
		// The score is credited before any animation starts, so the star count and the animated
		// counter reflect it even when no popup is shown.
		Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints += points;
		UpdateStarsReal(Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints);
		OnPointsCountChanged(e);
		
		if (dontNeedAnim == false)
		{			
			LeanTween.moveLocal(popup, pos + POINTS_POPUP_ANIM_END_OFFSET, 1.0f)
				.setEase(LeanTweenType.easeOutQuad);
			GameObject particle = Instantiate(_popupPrefabParticle, transform.position, transform.rotation)
				as GameObject;
			particle.transform.SetParent(gameObject.transform, false);				
			// The particle lives under this panel, so the point is shifted by the panel's negative
			// local position before the particle is placed.
			pos += transform.localPosition * -1;
			particle.transform.localPosition = pos;
			
			// Random.Range with ints excludes the upper bound, so one of chip_get_1 to chip_get_3
			// is picked; the particle follows that path from its start point to the panel's origin
			// in one second.
			List<Vector3> splinePoints = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("chip_get_{0}", Random.Range(1, 4))];
			MoveSplineAction act = new MoveSplineAction(particle, splinePoints, pos, Vector3.zero, 1f);
			_worker.AddParalelAction(act);
			
			// The label fades in over 0.2 s and starts fading out at 0.75 s, so it is gone at 0.95
			// s, before the popup is destroyed at 1.1 s.
			LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 1f, 0.2f);
			LeanTween.textAlpha(textObject.GetComponent<RectTransform>(), 0f, 0.2f).setDelay(0.75f);
			Destroy(popup.gameObject, 1.1f);
			Destroy(particle.gameObject, 2.0f);
		}
	}

	/// <summary>
	/// Uses the same coordinate mapping and optional offset as OnAddScorePoints. The prefab is
	/// loaded on every call, and the label shows the shield requirement as a full count over
	/// itself.
	/// </summary>
	void OnNeedPlusCommedationAnim(EventData e)
	{
		Vector3 pos = new Vector2((int)e.Data["x"], (int)e.Data["y"]);
		bool useOffset = false;
		if (e.Data.ContainsKey("useOffset"))
		{
			useOffset = (bool)e.Data["useOffset"];
		}
		
		pos.y *= -1;
		pos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
		pos.y += UIConsts.DESIGN_RESOLUTION.y / 2;
		if (useOffset)
		{
			pos += DOUBLE_POINTS_OFFSET;
		}
		
		GameObject popupPrefab = Resources.Load("Prefabs/UI/match_3_main_menu/PlusCommedationAnim", typeof(GameObject)) 
			as GameObject;				
		GameObject popup   = Instantiate<GameObject>(popupPrefab);
			
		popup.transform.SetParent(transform.parent.transform.parent, false);
		popup.transform.localPosition = pos;
		// заполнить тут текст
		popup.transform.Find("GameObject").Find("Text").GetComponent<Text>().text = MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString()
				+ "/" + MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION.ToString();
		popup.GetComponent<PlusCommedationAnim>().PlayAnimation();
	}
	
     // если уровень с пещерой - добавить фразу 'Повысь счет столько то чтобы выйти на карту
	public void OnCaveLevel()
	{
		// Calling OnDestroy here only removes the event handlers, so the hidden panel stops
		// reacting to score events; the cave text is placed in the panel's parent as its last
		// child, drawn in front of its siblings.
		OnDestroy();		
		gameObject.SetActive(false);		
		GameObject pref = Instantiate<GameObject>(CaveLevelTextPrefab);
		pref.transform.SetParent(transform.parent, false);
		pref.transform.SetAsLastSibling();
		pref.transform.localPosition = new Vector3(-288, 349, 0);
	}
	
	#region Monobehaviour
	
	void Update()
	{
		_worker.UpdateActions(Time.deltaTime);
	}
	
	#endregion
	
	/// <summary>
	/// Ignores the event's content and always rereads the stored StarPoints, so the counter
	/// animates toward the true total however many awards arrived.
	/// </summary>
	private void OnPointsCountChanged(EventData e)
    {
		int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
		SetPoints(count);
	}
		
		
	void Start()
    {
        // On a cave level the panel is replaced and hidden, yet the rest of Start still runs on
        // the hidden object.
        if (Singleton<GameManager>.Instance.Settings.LevelsInfo.ContainsKey(Singleton<GameManager>.Instance.Player.CurrentLevelNumber) && 
           Singleton<GameManager>.Instance.Settings.LevelsInfo[Singleton<GameManager>.Instance.Player.CurrentLevelNumber].LevelType == LevelType.Cave)
        {
            OnCaveLevel();
        }
		
		StarsObtained = new List<bool>();
		transform.Find("ScoreText").GetComponent<Text>().text = Localer.GetText("Score");
		_pointsText   =  transform.Find("PointsText").GetComponent<Text>();
		// StarsObtained and _pointsText must exist before ResetScores, which draws a zero score
		// through SetPointsForce.
		ResetScores();
		
		// востановить состояние сценки
		if (Singleton<GameManager>.Instance.Player.MatchBoardData.RestoreLevelFromSavedState)
		{
			int count = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPoints;
			// A restored level jumps straight to the saved total without the counting tween.
			SetPointsForce(count);
		}
	}
	
	void ResetScores()
    {
		StarsObtained.Clear();
		// Exactly three stars are assumed here and below; Glows, StarPointsNeeded and the SPP_
		// children must each provide at least three.
		for(int i = 0; i < 3; ++i)
		{
			StarsObtained.Add(false);
		}
		for(int i = 0; i < 3; ++i)
		{
			Glows[i].SetActive(false);
		}
		
		_count = 0;
		SetPointsForce(_count);
		
	   PopupTriggers = new List<PopupTrigger>();
		
		string old = Localer.GetText("PointsNeeded");
        int pointsNeeded = 0;
        for (int i = 0; i < 3; i++)
        {
            PopupTrigger popupTrigger = transform.Find("SPP_" + i).GetComponent<PopupTrigger>();
            PopupTriggers.Add(popupTrigger);
            pointsNeeded = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i];
			// The localized PointsNeeded text carries a '{0}' placeholder that receives this
			// star's threshold; the localized 'pts' word is appended after it.
			string hint = old.Replace("{0}", pointsNeeded.ToString());
			popupTrigger.SetText(hint + " " + Localer.GetText("pts"));

			popupTrigger.GetPopupScript().DirectionX = -1;
			popupTrigger.GetPopupScript().ExtraDX    = -0.6f;
			
			popupTrigger.GetPopupScript().DirectionY = -1;
			popupTrigger.GetPopupScript().ExtraDY    = 0f;
        }
	}

    #region PRIVATE_METHODS

    /// <summary>
    /// Draws a value at once: it becomes the shown count and the text, every unfinished star meter
    /// is updated, and other listeners are told through the score-text event. Each tween step of
    /// SetPoints lands here.
    /// </summary>
    private void SetPointsForce(int points)
    {
        _currentCount = points;
        _pointsText.text = points.ToString();
        for (int i = 0; i < 3; i++)
        {
            UpdateStar(i, points);
        }
        EventData eventData = new EventData("OnScoreTextUpdatedEvent");
        eventData.Data["points"] = points;
        Singleton<GameManager>.Instance.EventManager.CallOnScoreTextUpdatedEvent(eventData);
    }

    /// <summary>
    /// Earlier counting tweens on this object are cancelled, so a new award restarts from the value
    /// currently on screen.
    /// </summary>
    private void SetPoints(int count)
    {
        _count = count;
        UpdateStarsReal(count);
			
			GameObject c  = this.gameObject;
			LeanTween.cancel(c);
			
				// Duration grows 0.07 s per point of change and is capped at 1.5 s. Going from 100
				// to 110 takes 0.7 s; going from 100 to 200 would take 7 s and is cut to 1.5 s.
				float deltaTime = CHANGE_SPEED * Mathf.Abs(_count - _currentCount);
				if (deltaTime > MAX_TIME)
				{
					deltaTime = MAX_TIME;
				}
				LeanTween.value(c, 
				                _currentCount, 
				                _count,
				                deltaTime)
					.setOnUpdate( (float val)=>
					{
						// The float is truncated, so intermediate values round down to a whole
						// point.
						SetPointsForce ( (int)val );
					});
    }

    /// <summary>
    /// Scans thresholds from the highest star down and stores the first one reached. With
    /// thresholds 1000, 2000, 3000 and a score of 2500, star 3 fails and Stars becomes 2. Below the
    /// first threshold, Stars is left unchanged.
    /// </summary>
    private void UpdateStarsReal(int count)
    {
        for (int i = 2; i >= 0; i--)
        {
            if (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[i] <= count)
            {
                Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.Stars = i + 1;
                break;
            }
        }
    }

    /// <summary>
    /// Each meter covers only its own band of score: star n measures the points above threshold n-1
    /// against the gap to threshold n. With thresholds 1000 and 2000, a score of 1500 gives the
    /// second star progress 500/1000 = 0.5; a negative remainder is clamped to 0.
    /// </summary>
    private void UpdateStar(int number, int points)
    {
        if (StarsObtained[number])
        {
            return;
        }
        float needed = 0;
        if (number > 0)
        {
            needed = (Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number] - Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1]);
            points -= Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[number - 1];
        }
        else
        {
            needed = Singleton<GameManager>.Instance.Player.MatchBoardData.Scores.StarPointsNeeded[0];
        }

        if (points < 0)
        {
            points = 0;
        }
        float progress = points / needed;

        if (progress > 1)
        {
            progress = 1;
        }

		// The moving line is hidden on an empty or full meter; otherwise it sits at
		// LinesStarsWidths times the progress.
		if (progress == 1f || progress == 0) {
			Lines[number].SetActive(false);
		}
		else
		{
			Lines[number].SetActive(true);
		}
		
		Lines[number].transform.localPosition = new Vector3(LinesStarsWidths[number]*progress, 0, 0);
		
        // After inversion, 0 means the meter is full. The first time that happens, the star is
        // marked, lit and given its effect, and a sound plays unless the user's
        // LastLevelWinTrigger is set.
        progress = 1.0f - progress;

        if (progress == 0)
        {
			if (Singleton<GameManager>.Instance.Settings.User.LastLevelWinTrigger == false)
				MusicManager.playSound("new_star_achieved");
            StarsObtained[number] = true;
            Glows[number].SetActive(true);
            CreateEffect(number);
        }
        // The mask width equals StarsWidths times the original progress, e.g. half of a 200-wide
        // star at progress 0.5.
        float width = StarsWidths[number] * (1.0f - progress);
        Masks[number].transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

	/// <summary>
	/// PopupTriggers is built in ResetScores during Start; both methods do nothing while the panel
	/// is inactive, as it is after OnCaveLevel.
	/// </summary>
	public void ActivateTriggers()
	{
		if (gameObject.activeSelf == false)
		{
			return;
		}
		for (int i = 0; i < PopupTriggers.Count; i++)
        {
			PopupTriggers[i].SetActive(true);
		}
	}
	public void DeactivateTriggers()
	{				
		if (gameObject.activeSelf == false)
		{
			return;
		}
		for (int i = 0; i < PopupTriggers.Count; i++)
        {
			PopupTriggers[i].SetActive(false);
		}
		
	}

    private void CreateEffect(int starNumber)
    {
        // The burst sits at the glow's centre, scaled by 1.5 in x and y, and is removed after 4 s
        // while the star pulses to 1.1 twice.
        GameObject effect = Instantiate(EffectPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        effect.transform.SetParent(Glows[starNumber].transform);
        effect.transform.localScale = new Vector3(MAX_TIME, MAX_TIME, 1);
        effect.transform.localPosition = new Vector3(0, 0, 0);
        Destroy(effect, 4);
        LeanTween.scale(Stars[starNumber], new Vector3(1.1f, 1.1f, 1), 0.2f).setLoopPingPong().setLoopCount(2).setEase(LeanTweenType.easeInOutSine);
    }

    #endregion

}
