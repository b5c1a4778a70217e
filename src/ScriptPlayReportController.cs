/*
 * Plays every level one after another in scripted mode and writes one report row per level with
 * the player's resources. The start button resets the player, turns on ScriptedPlayMode and starts
 * the PlayNextLevel coroutine. Each map load calls back OnMapLoadComplete, which prints a row for
 * normal levels, moves to the next level and starts the coroutine again. The loop stops after
 * Consts.LEVELS_COUNT, when it restores defaults and turns scripted mode off.
 */
using X_UniTMX;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScriptPlayReportController : BaseUIController
{
    #region Properties

    private Text _progressText;
    private Text _reportText;
    private Button _startPlayButton;
    private MapLoader _mapLoader;

    #endregion

    #region Methods

    // Use this for initialization
    void Start()
    {
        _reportText = transform.Find("ScriptPlayReportText").gameObject.GetComponent<ScriptPlayTextHolder>().TextReport;
        _startPlayButton = transform.Find("ScriptPlayReportStartPlayButton").gameObject.GetComponent<Button>();
        _mapLoader = transform.Find("ScriptPlayMapLoader").gameObject.GetComponent<MapLoader>();
        _progressText = transform.Find("ScriptPlayReportFon").Find("TextProgress").gameObject.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ScriptPlayReportButtonCloseOnClick()
    {
        Hide();
    }

    /// <summary>
    /// Both print helpers append to the report text, so the report grows until OpenForm or the
    /// start button resets it.
    /// </summary>
    private void PrintLine(string text)
    {
        _reportText.text += string.Format("{0}\n", text);
    }

    private void Print(string text)
    {
        _reportText.text += string.Format("{0}", text);
    }

    public override bool OpenForm(EventData e)
    {
        _reportText.text = "---- press \"Start play\" to start analyzing gameplay";
        return true;
    }

    /// <summary>
    /// Right-aligns a number in a field of the given width. Example: 42 with length 14 gives 12
    /// spaces followed by "42".
    /// </summary>
    private string FixedNumberStr(int number, int length = 20)
    {
        return string.Format("{0," + length.ToString() + "}", number);
    }

    private void OnMapLoadComplete(Map map)
    {
        // Levels without a "leveltype" property, or with a value other than "cave" or "challenge",
        // count as Normal.
        LevelType levelType = LevelType.Normal;
        if (map.HasProperty("leveltype"))
        {
            var leveltypeProperty = map.GetPropertyAsString("leveltype");
            if (leveltypeProperty == "cave") levelType = LevelType.Cave;
            else if (leveltypeProperty == "challenge") levelType = LevelType.Challenge;
        }
        // Only Normal levels build a board and print a row; cave and challenge levels are skipped
        // but still move the loop forward.
        if (levelType == LevelType.Normal) // Build the match board.
        {            
            MatchBoard matchBoard = new MatchBoard();
            matchBoard.AddBoardStrategy(new TreasureChestStrategy());  // Initialise TreasureChestStrategy for the board
            matchBoard.AddBoardStrategy(new BoardItemsStrategy());
            matchBoard.AddBoardStrategy(new ScriptedPlayStrategy());
            // Building the board with these strategies is what advances the player's state before
            // the row below reads it.
            matchBoard.Init(map, null, levelType);

            int fixedPos = 6;
            // The level number is padded to three digits and right-aligned in six characters.
            // Example: level 7 prints "   007".
            Print(string.Format("{0," + fixedPos.ToString() + "}", Singleton<GameManager>.Instance.Player.CurrentLevelNumber.ToString("000")));
            Print(FixedNumberStr(Singleton<GameManager>.Instance.Player.Feathers, 14));
            Print(FixedNumberStr(Singleton<GameManager>.Instance.Player.SlotTokens, 18));
            Print(FixedNumberStr(Singleton<GameManager>.Instance.Player.TradeTickets, 16));

            Print(FixedNumberStr(Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.silver_treasure_chest_key), 14));
            Print(FixedNumberStr(Singleton<GameManager>.Instance.Player.GetItemsCount(GameData.ItemType.gold_treasure_chest_key), 12));
            // Prints owned artefacts against the total, such as "12/40", right-aligned in 16
            // characters, and ends the row.
            PrintLine(string.Format("{0,16}", Singleton<GameManager>.Instance.Player.ArtefactItems.Count.ToString() + "/" + Singleton<GameManager>.Instance.Player.GetAllArtefactsCount()));
        }

        // Each normal pass through here increments CurrentLevelNumber, which GetCurrentLevelName
        // uses when the next map is loaded.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber < Consts.LEVELS_COUNT)
        {
            Singleton<GameManager>.Instance.Player.CurrentLevelNumber++;
            // The coroutine runs until its first yield and then pauses, so UnloadCurrentMap below
            // runs before the next LoadMap.
            StartCoroutine("PlayNextLevel");
        }
        else
        {
            PrintLine("\nFinished.");
            _startPlayButton.interactable = true;
            Singleton<GameManager>.Instance.ScriptedPlayMode = false;
            Singleton<GameManager>.Instance.Player.SetDefaults();
        }
        _mapLoader.UnloadCurrentMap();
    }

    IEnumerator PlayNextLevel()
    {
        int levelNumber = Singleton<GameManager>.Instance.Player.CurrentLevelNumber;
        _progressText.text = string.Format("{0}/200", levelNumber);
        _startPlayButton.interactable = false;
        // The one-frame wait lets the progress text draw before the map load starts.
        yield return new WaitForEndOfFrame(); // for the Loading text
        _mapLoader.LoadMap(Singleton<GameManager>.Instance.Settings.User.GetCurrentLevelName(), OnMapLoadComplete);
    }

    public void ScriptPlayReportStartPlayButtonOnClick()
    {
        Singleton<GameManager>.Instance.Player.SetDefaults();
        Singleton<GameManager>.Instance.ScriptedPlayMode = true;
        // Stops the anti-click logic from re-enabling the button during the run; it is made
        // interactable again only when the run finishes.
        _startPlayButton.gameObject.GetComponent<UIButton>().AllowInteractableAfterAntiClick = false;
        _startPlayButton.interactable = false;
        _reportText.text = string.Empty;
        PrintLine("Started analyzing gameplay. Please wait...");
        PrintLine("| Level " + Singleton<GameManager>.Instance.Player.CurrentLevelNumber + " | Feathers | S.Tokens | T.Tickets | S.Keys | G.Keys | Artefacts |----------");
        StartCoroutine("PlayNextLevel");
    }

    #endregion
}
