/*
 * Runs a timed spinner game: EndDrag turns each drag of at least 20 pixels into a timestamped
 * Swipe, and Update spins the spinner at a rate picked by how many swipes are under one second
 * old, adding the same rate to the score. The swipe list is the shared state: EndDrag appends to
 * it and caps it at five, while Update expires, realigns and reads it. StartGame must run before
 * each round to reset the timer, score and flags. When the 30-second clock falls below zero,
 * Update freezes and shows a popup, and ShowAdvertising can grant ten more seconds that resume on
 * the next drag.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One drag: when it was registered, in Time.time seconds, and which way it turns the spinner;
/// Update rewrites both fields.
/// </summary>
public class Swipe
{
    public float time;
    public bool clockwise;

    public Swipe(float time, bool clockwise)
    {
        this.time = time;
        this.clockwise = clockwise;
    }
}

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Spin rate in turns per second, indexed by the number of live swipes from 0 to 5. Each turn
    /// also adds one point to the score.
    /// </summary>
    private readonly float[] speeds = new float[] { 0.0f, 0.5f, 2f, 4f, 7f, 10f };

    private const int MAX_SWIPES = 5;
    private const float START_TIME = 30.0f;
    /// <summary>
    /// Every 100 turns accumulated in turn add TIME_BONUS seconds to the clock.
    /// </summary>
    private const float TURNS_TO_TIME_BONUS = 100.0f;
    private const float TIME_BONUS = 5.0f;
    /// <summary>
    /// Seconds with no live swipe before the help image fades back in.
    /// </summary>
    private const float TIME_HELP = 5.0f;
    private const float BONUS_SHOWTIME = 2.0f;

    /// <summary>
    /// Minimum drag length in screen pixels; shorter drags are ignored.
    /// </summary>
    private const float THRESHOLD = 20.0f;

    public RectTransform spinner;
    public TMP_Text clockText;
    public TMP_Text counterText;
    public TMP_Text placeText;

    public CanvasGroup timeBonusGroup;
    public CanvasGroup popupGroup;
    public CanvasGroup gameGroup;
    public CanvasGroup endGroup;

    public Image helpImage;

    public AudioSource audioSource;
    public AudioClip[] clips;

    public VideoController vc;

    private Vector2 startTouchPosition;

    private List<Swipe> swipes;

    private int lastClipIdx = -1;
    private float clipTime;

    private float time;
    private float timeStopped;
    private float counter;

    private float turn;

    /// <summary>
    /// started means the first swipe of the round has begun the clock and music; stoped means the
    /// clock ran out and Update is frozen; secondChance means extra time was granted and the next
    /// drag resumes play.
    /// </summary>
    private bool started;
    private bool stoped;
    private bool helpVisible;
    private bool secondChance;

    public float fadeTime = 0.2f;

    private void Start()
    {
        swipes = new List<Swipe>();
    }

    public void StartGame()
    {
        popupGroup.alpha = 0;
        popupGroup.blocksRaycasts = false;

        timeBonusGroup.alpha = 0;
        timeBonusGroup.blocksRaycasts = false;

        // A zero-duration fade shows the help hint at once.
        helpImage.DOFade(1.0f, 0.0f);

        started = false;
        stoped = false;
        helpVisible = true;
        secondChance = false;
        time = START_TIME;
        timeStopped = 0.0f;
        counter = 0.0f;
        turn = 0.0f;

        swipes.Clear();

        // Shows ceil(time) as two digits, e.g. 27.3 s gives 28, printed as 00:28.
        clockText.text = string.Format("00:{0}{1}", Mathf.CeilToInt(time) / 10, Mathf.CeilToInt(time) % 10);
        counterText.text = string.Format("{0:00000}", Mathf.Ceil(counter));
    }

    private void PlaySound()
    {
        // Rerolls until the clip differs from the previous one; on the first call lastClipIdx is
        // -1, so any clip is accepted.
        int newIdx = lastClipIdx;
        while (newIdx == lastClipIdx)
        {
            newIdx = Random.Range(0, clips.Length);
        }

        audioSource.clip = clips[newIdx];
        audioSource.Play();

        // Update counts this down and chains the next random clip when it reaches zero.
        clipTime = clips[newIdx].length;

        lastClipIdx = newIdx;
    }

    public void StartDrag()
    {
        startTouchPosition = Input.mousePosition;
    }

    public void ShowAdvertising()
    {
        vc.Show((bool result)=> 
        {
            // Play stays frozen here, and the next valid drag in EndDrag sees secondChance and
            // resumes. Example: a time of -0.02 becomes 9.98, shown as 00:10.
            secondChance = true;
            popupGroup.blocksRaycasts = false;
            popupGroup.DOFade(0.0f, fadeTime);
            time += 10.0f;
            clockText.text = string.Format("00:{0}{1}", Mathf.CeilToInt(time) / 10, Mathf.CeilToInt(time) % 10);
        }, true);
       
    }

    public void Exit()
    {
        gameGroup.blocksRaycasts = false;
        gameGroup.DOFade(0.0f, fadeTime).OnComplete(()=>
        {
            endGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
            {
                endGroup.blocksRaycasts = true;
            });

        });

        // Rank comes from the final score, e.g. 420 is above 400 but not above 475, so TOP 50.
        if (counter > 475.0f)
        {
            placeText.text = "TOP 5";
        }
        else if (counter > 400.0f)
        {
            placeText.text = "TOP 50";
        }
        else if (counter > 250.0f)
        {
            placeText.text = "TOP 500";
        }
        else
        {
            placeText.text = "TOP 50000";
        }
    }

    public void EndDrag(bool isTop)
    {
        // Drag vector measured from the position recorded by StartDrag.
        Vector2 delta = (Vector2)Input.mousePosition - startTouchPosition;

        if (delta.magnitude < THRESHOLD)
        {
            return;
        }

        if (stoped)
        {
            if (secondChance)
            {
                stoped = false;
                secondChance = false;

                // Restamps the remaining swipes to now so the frozen interval does not expire them
                // all at once.
                foreach(var item in swipes)
                {
                    item.time = Time.time;
                }

                audioSource.Play();
            }
            else
            {
                return;
            }
        }

        // A rightward drag on the top half or a leftward drag on the bottom half counts as
        // clockwise.
        if ((delta.x > 0 && isTop) || (delta.x < 0 && !isTop))
        {
            swipes.Add(new Swipe(Time.time, true));
        }
        else
        {
            swipes.Add(new Swipe(Time.time, false));
        }

        // Keeps at most five swipes, so speeds[swipes.Count] stays within its six entries.
        if (swipes.Count > MAX_SWIPES)
        {
            swipes.RemoveAt(0);
        }

        if (!started)
        {
            started = true;
            PlaySound();
        }

        if (helpVisible)
        {
            helpImage.DOFade(0.0f, fadeTime);
            helpVisible = false;
        }

        timeStopped = 0.0f;
    }

    private void Update()
    {
        if (stoped)
        {
            return;
        }

        // A swipe against the current direction drops up to two of the oldest swipes and turns the
        // rest. Example: four clockwise swipes then one counterclockwise leave three, all
        // counterclockwise, so the speed drops from 10 to 4 turns per second.
        if (swipes.Count > 1)
        {
            if (swipes[swipes.Count - 1].clockwise != swipes[swipes.Count - 2].clockwise)
            {
                swipes.RemoveAt(0);

                if (swipes.Count > 1)
                {
                    swipes.RemoveAt(0);
                }

                foreach (var item in swipes)
                {
                    item.clockwise = swipes[swipes.Count - 1].clockwise;
                }
            }
        }
        else if (swipes.Count == 0)
        {
            timeStopped += Time.deltaTime;
            if (!helpVisible && timeStopped >= TIME_HELP)
            {
                helpImage.DOFade(1.0f, fadeTime);
                helpVisible = true;
            }
        }

        // Each swipe lives one second, so the count equals the number of drags made in the last
        // second.
        swipes.RemoveAll((Swipe swipe) =>
        {
            return (swipe.time + 1.0f <= Time.time);
        });

        if (swipes.Count > 0)
        {
            // speeds is in turns per second, so multiplying by 360 gives degrees; the angle is
            // negative for clockwise.
            spinner.Rotate(0.0f, 0.0f, speeds[swipes.Count] * 360.0f * Time.deltaTime * (swipes[swipes.Count - 1].clockwise ? -1 : 1));
        }

        if (started)
        {
            clipTime -= Time.deltaTime;

            if (clipTime <= 0.0f)
            {
                PlaySound();
            }

            // The clock only runs after the first swipe of the round.
            time -= Time.deltaTime;
            if (time < 0.0f)
            {
                // Freezes the round; Update returns early until EndDrag resumes it through
                // secondChance.
                stoped = true;
                audioSource.Pause();
                popupGroup.DOFade(1.0f, fadeTime).OnComplete(()=>
                {
                    popupGroup.blocksRaycasts = true;
                });
            }

            clockText.text = string.Format("00:{0}{1}", Mathf.CeilToInt(time) / 10, Mathf.CeilToInt(time) % 10);

            counter += speeds[swipes.Count] * Time.deltaTime;
            counterText.text = string.Format("{0:00000}", Mathf.Ceil(counter));

            turn += speeds[swipes.Count] * Time.deltaTime;
            if (turn >= TURNS_TO_TIME_BONUS)
            {
                turn -= TURNS_TO_TIME_BONUS;
                time += TIME_BONUS;

                // Kills a bonus fade that is still running so a new bonus restarts the display.
                timeBonusGroup.DOKill(false);

                timeBonusGroup.DOFade(1.0f, fadeTime).OnComplete(() =>
                {
                    // Tweening a local from 0 to 1 only waits BONUS_SHOWTIME seconds before the
                    // fade-out.
                    float t = 0.0f;
                    DOTween.To(() => t, x => t = x, 1.0f, BONUS_SHOWTIME).OnComplete(() =>
                    {
                        timeBonusGroup.DOFade(0.0f, fadeTime);
                    });
                });
            }
        }
    }
}
