/*
 * Moves between the start, spinner-select, game and end panels by fading CanvasGroups, and routes
 * menu buttons to sharing, the store page and links. Each transition turns off raycasts on the
 * panel that is leaving before its fade, and turns them on for the arriving panel only after its
 * fade completes, so taps never reach a half-visible panel.
 */
using DG.Tweening;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public GameController gc;
    public SelectSpinnerController sc;
    public CanvasGroup startGroup;
    public CanvasGroup gameGroup;
    public CanvasGroup endGroup;
    public CanvasGroup selectGroup;
    public AudioSource audioSource;
    public VideoController vc;

    public float fadeTime = 0.2f;

    private const string STORE_URL = "https://play.google.com/store/apps/details?id=com.valreren.fidgetspinnergame";

    private void Awake()
    {
        // Writes the share icon to persistent storage early so that Share finds the file.
        ShareController.PrepareImage();
    }

    public void ClickSound()
    {
        // Stopping first makes each click play the sound from the beginning.
        audioSource.Stop();
        audioSource.Play();
    }

    public void Restart()
    {
        // The round restarts only inside the video callback, after the end panel has faded out.
        vc.Show((bool result)=>
        {
            endGroup.blocksRaycasts = false;
            endGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
            {
                gc.StartGame();
                gameGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
                {
                    gameGroup.blocksRaycasts = true;
                });
            });
        }, true);

        
    }

    public void StartGame()
    {
        startGroup.blocksRaycasts = false;
        startGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
        {
            // Tells the select screen's Back to return to the start panel; SelectSpinner sets it
            // false so Back returns to the end panel.
            sc.backIsMain = true;

            selectGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
            {
                selectGroup.blocksRaycasts = true;
            });
        });
    }

    public void SelectSpinner()
    {
        endGroup.blocksRaycasts = false;
        endGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
        {
            sc.backIsMain = false;

            selectGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
            {
                selectGroup.blocksRaycasts = true;
            });
        });
    }

    public void Share()
    {
        // The path matches the file that PrepareImage writes.
        ShareController.ShareImage(Application.persistentDataPath + "/icon.png", "Subjectttt", "Share game to friends", "Try fight me in best fidget spinner game! " + STORE_URL);
    }

    public void Rate()
    {
        // Opens the game's store page, the one that Share's message links to.
        Application.OpenURL(STORE_URL);
    }

    public void GoToURL(string url)
    {
        Application.OpenURL(url);
    }
}
