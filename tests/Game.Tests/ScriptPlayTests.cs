using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScriptPlayTests
    {
        /// <summary>
        /// The main menu shows its scripted-play button only in the editor, so the test opens the
        /// report form as that button would; the run is stopped before level 6, a cave level.
        /// </summary>
        [Fact]
        public void TheScriptPlayReportPlaysLevelsOneAfterAnotherInScriptedModeWritingARowForEach()
        {
            GameManager manager = InProcess.Manager();
            GameObject form = (GameObject)Object.Instantiate(Resources.Load<GameObject>("prefabs/UI/UIPages/script_play_report"));
            ScriptPlayReportController report = form.AddComponent<ScriptPlayReportController>();
            EngineLoop.Frame();
            report.OpenForm(new EventData("OnOpenFormNeededEvent"));
            report.ScriptPlayReportStartPlayButtonOnClick();
            bool scripted = manager.ScriptedPlayMode;
            for (int level = 1; level <= 5; level++)
            {
                EngineLoop.Frame();
            }
            string text = form.transform.Find("ScriptPlayReportText").GetComponent<ScriptPlayTextHolder>().TextReport.text;
            string progress = form.transform.Find("ScriptPlayReportFon/TextProgress").GetComponent<Text>().text;
            form.SetActive(false);
            Object.Destroy(form);
            EngineLoop.Frame();
            manager.ScriptedPlayMode = false;
            manager.Player.SetDefaults();
            Assert.True(scripted);
            Assert.StartsWith("Started analyzing gameplay. Please wait...\n| Level 1 | Feathers | S.Tokens | T.Tickets | S.Keys | G.Keys | Artefacts |----------\n"
                + "   001             1                 0               0             0           0            0/42\n   002 ", text);
            Assert.Equal(new[] { "001", "002", "003", "004", "005" }, text.Split('\n').Skip(2).Where(r => r.Length > 0).Select(r => r.Substring(3, 3)));
            Assert.Equal("6/200", progress);
        }
    }
}
