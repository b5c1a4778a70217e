using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScriptPlayTests
    {
        /// <summary>
        /// The main menu shows its scripted-play button only in the editor, so the test opens the
        /// report form as that button would and stops the run after its first level.
        /// </summary>
        [Fact]
        public void TheScriptPlayReportPlaysLevelOneInScriptedModeWritesItsRowAndGoesOnToLevelTwo()
        {
            GameManager manager = InProcess.Manager();
            GameObject form = (GameObject)Object.Instantiate(Resources.Load<GameObject>("prefabs/UI/UIPages/script_play_report"));
            ScriptPlayReportController report = form.AddComponent<ScriptPlayReportController>();
            EngineLoop.Frame();
            report.OpenForm(new EventData("OnOpenFormNeededEvent"));
            report.ScriptPlayReportStartPlayButtonOnClick();
            bool scripted = manager.ScriptedPlayMode;
            EngineLoop.Frame();
            string text = form.transform.Find("ScriptPlayReportText").GetComponent<ScriptPlayTextHolder>().TextReport.text;
            string progress = form.transform.Find("ScriptPlayReportFon/TextProgress").GetComponent<Text>().text;
            form.SetActive(false);
            Object.Destroy(form);
            EngineLoop.Frame();
            manager.ScriptedPlayMode = false;
            Assert.True(scripted);
            Assert.Equal("Started analyzing gameplay. Please wait...\n| Level 1 | Feathers | S.Tokens | T.Tickets | S.Keys | G.Keys | Artefacts |----------\n"
                + "   001             1                 0               0             0           0            0/42\n", text);
            Assert.Equal("2/200", progress);
        }
    }
}
