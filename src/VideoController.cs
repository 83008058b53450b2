/*
 * Wraps the Appodeal ad SDK for one Unity object. Awake requests Android permissions, Start
 * initializes skippable video, bottom banner and non-skippable video ads and registers this object
 * for both video callback sets, and Update reshows the banner on a timer. Callers play a video
 * through Show, which stores their callback in onComplete. The first video event that reports an
 * outcome invokes it and then swaps in a no-op, so later events in the same sequence do nothing.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

public class VideoController : MonoBehaviour, INonSkippableVideoAdListener, IPermissionGrantedListener, ISkippableVideoAdListener
{
    private const string appKey = "YOUR_APPODEAL_APP_KEY";
    private const float BANNER_UPDATE_TIME = 50f;

    private float time;

    /// <summary>
    /// Starts as a no-op so video events that arrive before any Show call have nothing to invoke.
    /// </summary>
    public Action<bool> onComplete = x => { };

    private void Awake()
    {
        Appodeal.requestAndroidMPermissions(this);
        // Starting at 45 instead of 0 makes the first banner appear about 5 seconds in, once time
        // passes 50.
        time = 45f;
    }

    private void Start()
    {
        var userSettings = new UserSettings();
        userSettings.setUserId("1234567890")
            .setAge(15)
            .setBirthday("01/01/2002")
            .setAlcohol(UserSettings.Alcohol.NEGATIVE)
            .setSmoking(UserSettings.Smoking.NEUTRAL)
            .setRelation(UserSettings.Relation.SEARCHING)
            .setInterests("hype, cars, games, spinner, twitch, minecraft")
            .setOccupation(UserSettings.Occupation.SCHOOL);
        Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);

        Appodeal.initialize(appKey, Appodeal.SKIPPABLE_VIDEO | Appodeal.BANNER_BOTTOM | Appodeal.NON_SKIPPABLE_VIDEO);

        Appodeal.setSkippableVideoCallbacks(this);
        Appodeal.setNonSkippableVideoCallbacks(this);
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (time > BANNER_UPDATE_TIME)
        {
            Appodeal.show(Appodeal.BANNER_BOTTOM, "banner_bottom");
            // Resetting to 0 gives a banner roughly every 50 seconds after the first.
            time = 0;
        }
    }


    public void Show(Action<bool> onComplete, bool skipable)
    {
        // Replaces any pending callback, which then is never invoked.
        this.onComplete = onComplete;
        if (skipable)
        {
            Appodeal.show(Appodeal.SKIPPABLE_VIDEO, "skippable_video");
        }
        else
        {
            Appodeal.show(Appodeal.NON_SKIPPABLE_VIDEO, "non_skippable_video");
        }
    }


    public void onSkippableVideoLoaded()
    {
    }

    public void onSkippableVideoFailedToLoad()
    {
        // A load failure reports false; every other reporting event reports true.
        onComplete(false);
        onComplete = x => { };
    }

    public void onSkippableVideoShown()
    {
        // Shown already reports true, so a skip or close afterwards reaches only the no-op.
        onComplete(true);
        onComplete = x => { };
    }

    public void onSkippableVideoFinished()
    {
        onComplete(true);
        onComplete = x => { };
    }

    public void onSkippableVideoClosed()
    {
        onComplete(true);
        onComplete = x => { };
    }

    
    public void onNonSkippableVideoLoaded()
    {
    }

    public void onNonSkippableVideoFailedToLoad()
    {
        onComplete(false);
        onComplete = x => { };
    }

    public void onNonSkippableVideoShown()
    {
        onComplete(true);
        onComplete = x => { };
    }

    public void onNonSkippableVideoFinished()
    {
        onComplete(true);
        onComplete = x => { };
    }

    public void onNonSkippableVideoClosed()
    {
        onComplete(true);
        onComplete = x => { };
    }


    /// <summary>
    /// The results of the permission request made in Awake are not acted on.
    /// </summary>
    public void writeExternalStorageResponse(int result)
    {
    }

    public void accessCoarseLocationResponse(int result)
    {

    }
}
