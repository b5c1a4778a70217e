/*
 * In cave levels, creates a lantern fader from the player's lantern power under this object's
 * parent, placed first so it draws behind its siblings; in any other level type the lantern
 * destroys itself. The final cave animation event stretches the fader and lifts it to local y 180
 * over 2 seconds.
 */
using UnityEngine;

public class Lantern : MonoBehaviour
{
    private GameObject _lanternFader;

    void Awake()
    {
        EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
    }

    void OnDestroy()
    {
        EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
    }

	void Start()
	{
	    _lanternFader = null;

        if (Singleton<GameManager>.Instance.Player.MatchBoardData.LevelType != LevelType.Cave)
        {
            Destroy(gameObject);
            return;
        }

	    var lanternPower = Singleton<GameManager>.Instance.Player.Lantern;
	    _lanternFader = MatchAnimFabrik.InstantiateLanternFader(lanternPower, gameObject.transform.parent.gameObject);
	    _lanternFader.transform.SetAsFirstSibling();
	}

	void Update()
    {
        
    }

    void OnPlayFinalCaveAnimation(EventData e)
    {
        LeanTween.scale(_lanternFader, new Vector3(1.8f, 1.5f, 2f), 2f);
        LeanTween.moveLocal(_lanternFader, new Vector3(0f, 180f, 0f), 2f);
    }
}
