using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading screen that loads the "Play" scene and fills a progress bar as it goes.
/// </summary>
[RequireComponent(typeof(Renderer))]
public class LoadingHandler : MonoBehaviour 
{
    public tk2dCamera cam;

    public tk2dProgress progress;

    public TMPro.TextMeshPro loadingText;

    AsyncOperation asyncOp;


    void Start () 
    {
        DWATTLight.logEvent("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "IN");

		StartCoroutine(CoMoveProgress());
	}

    IEnumerator CoMoveProgress()
    {
        Handheld.StartActivityIndicator();

        asyncOp = SceneManager.LoadSceneAsync("Play");
        // Activation is held back so the bar can reach 100% before the scene switches; Unity stops
        // reporting progress at 0.9 while it waits.
        asyncOp.allowSceneActivation = false;

        
        float timer = 0;
        // Kept across frames, so a restarted ease climbs on from where the bar is.
        float easedProgress = 0;
        while (!asyncOp.isDone)
        {
            yield return null;

            timer += Time.deltaTime;

            // Lerp from the bar's value by the timer, so the bar eases toward its target, faster as
            // timer grows, and reaches it by the time timer reaches 1.
            if (asyncOp.progress >= 0.9f)
            {
                easedProgress = Mathf.Lerp(easedProgress, 1f, timer);
                SetProgress(easedProgress * 100);
                // Only switches scenes once the eased value reaches exactly 1, at the latest when
                // timer reaches 1.
                if (easedProgress == 1.0f)
                {
                    asyncOp.allowSceneActivation = true;
                }
            }
            else
            {
                easedProgress = Mathf.Lerp(easedProgress, asyncOp.progress, timer);
                SetProgress(easedProgress * 100);
                if (easedProgress >= asyncOp.progress)
                {
                    // Restarts the ease so the bar climbs again toward the next reported progress.
                    timer = 0f;
                }
            }
        }
    }

    void SetProgress(float progressValue)
    {
        progress.Percent = progressValue;
        // Tenths of the percentage pick the dot count: 0-29% none, 30-49% one, 50-79% two, 80% and
        // up three.
        LoadingText((int)progressValue / 10);
    }

    void LoadingText(int i)
    {
        if (i < 3)
        {
            loadingText.text = "Loading";
        }
        else if (i < 5)
        {
            loadingText.text = "Loading.";
        }
        else if (i < 8)
        {
            loadingText.text = "Loading..";
        }
        else
        {
            loadingText.text = "Loading...";
        }
    }
}
