/*
 * Loads the scene named in GameFlow.SceneToTransit asynchronously and mirrors its progress each
 * frame in a slider and a percentage text.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LoadingScene : MonoBehaviour
{
    public Slider Progress;

    public Text ProgressText;

    private AsyncOperation async;

    private void Start()
    {
        StartCoroutine(LoadAsynk());
    }

    public IEnumerator LoadAsynk()
    {
        string level = GameFlow.SceneToTransit;
        Progress.value = 0f;
        ProgressText.text = "0%";
        async = SceneManager.LoadSceneAsync(level);
        while (!async.isDone)
        {
            // Progress runs from 0 to 1 and is truncated to a whole percent, e.g. 0.456 shows
            // "45%".
            int loadProgress = (int)(async.progress * 100f);
            ProgressText.text = loadProgress.ToString() + "%";
            Progress.value = async.progress;
            yield return null;
        }
    }

    private void TransitEnable()
    {
        async.allowSceneActivation = true;
    }
}
