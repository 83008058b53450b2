/*
 * Keeps the unlock and selection state of the spinner choices in PlayerPrefs and starts a round
 * with the chosen spinner. Start restores both from saved keys. Click selects an unlocked spinner
 * or sends a locked one through Buy, which unlocks it only when the video reports a true result.
 * Select then applies the sprites and fades into the game. backIsMain, set by MenuController,
 * decides whether Back returns to the start panel or the end panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SpinnerInfo
{
    public int id;
    public Sprite locked;
    public Sprite unlocked;
    public Sprite gameSprite;

    public Image image;

    public bool avalible;
}

public class SelectSpinnerController : MonoBehaviour
{
    /// <summary>
    /// Per-spinner unlock key, formatted with the spinner's id; a stored 1 means unlocked.
    /// </summary>
    private const string SAVE_ID_STRING = "Spinner{0}avalible";
    private const string SAVE_SELECTED_ID_STRING = "SpinnerSelected";

    public GameController gc;
    public CanvasGroup startGroup;
    public CanvasGroup endGroup;
    public CanvasGroup gameGroup;
    public CanvasGroup selectGroup;
    public Image spinnerImage;

    public SpinnerInfo[] spinners;

    public VideoController vc;

    public float fadeTime = 0.2f;

    public bool backIsMain = true;

    private void Start()
    {
        // Defaults to id 0 when nothing has been saved.
        var choised = PlayerPrefs.GetInt(SAVE_SELECTED_ID_STRING, 0);

        foreach (var spinner in spinners)
        {
            if (PlayerPrefs.HasKey(string.Format(SAVE_ID_STRING, spinner.id)))
            {
                if (PlayerPrefs.GetInt(string.Format(SAVE_ID_STRING, spinner.id), 0) == 1)
                {
                    spinner.avalible = true;
                    spinner.image.sprite = spinner.unlocked;
                }
            }

            if (choised == spinner.id)
            {
                // With exit false, this only applies the saved choice without starting a round.
                Select(spinner, false);
            }
        }
    }

    public void Back()
    {
        if (backIsMain)
        {
            selectGroup.blocksRaycasts = false;
            selectGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
            {
                startGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
                {
                    startGroup.blocksRaycasts = true;
                });
            });
        }
        else
        {
            selectGroup.blocksRaycasts = false;
            selectGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
            {
                endGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
                {
                    endGroup.blocksRaycasts = true;
                });
            });
        }
    }

    private void Select(SpinnerInfo spinner, bool exit)
    {
        // Marks the spinner available in memory only; Buy is what writes its unlock key.
        spinner.avalible = true;
        spinner.image.sprite = spinner.unlocked;
        spinnerImage.sprite = spinner.gameSprite;

        PlayerPrefs.SetInt(SAVE_SELECTED_ID_STRING, spinner.id);

        if (exit)
        {
            selectGroup.blocksRaycasts = false;
            selectGroup.DOFade(0.0f, fadeTime).OnComplete(() =>
            {
                gc.StartGame();
                gameGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
                {
                    gameGroup.blocksRaycasts = true;
                });
            });
        }
    }

    public void Buy(SpinnerInfo spinner)
    {
        vc.Show((bool result)=>
        {
            // A false result leaves the spinner locked and the select panel open.
            if (result)
            {
                spinner.avalible = true;
                PlayerPrefs.SetInt(string.Format(SAVE_ID_STRING, spinner.id), 1);

                Select(spinner, true);
            }
        }, false);

        
    }

    public void Click(int id)
    {
        foreach (var spinner in spinners)
        {
            // The first spinner with a matching id is used; an unknown id does nothing.
            if (spinner.id == id)
            {
                if (spinner.avalible)
                {
                    Select(spinner, true);
                }
                else
                {
                    Buy(spinner);
                }
                return;
            }
        }
    }
}
