// Stand-in for the Appodeal ad service (AppodealAds.Unity), a plain replacement. No ad network is
// reachable, so a video is never shown unless a test's own call sets deliversVideo; the bottom
// banner "shows" by printing.
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IPermissionGrantedListener
    {
        void writeExternalStorageResponse(int result);
        void accessCoarseLocationResponse(int result);
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoFailedToLoad();
        void onSkippableVideoShown();
        void onSkippableVideoFinished();
        void onSkippableVideoClosed();
    }

    public interface INonSkippableVideoAdListener
    {
        void onNonSkippableVideoLoaded();
        void onNonSkippableVideoFailedToLoad();
        void onNonSkippableVideoShown();
        void onNonSkippableVideoFinished();
        void onNonSkippableVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int SKIPPABLE_VIDEO = 1;
        public const int BANNER_BOTTOM = 2;
        public const int NON_SKIPPABLE_VIDEO = 4;

        /// <summary>Set by a test's own call only; nothing else delivers a video.</summary>
        public static bool deliversVideo;

        private static int adTypes;
        private static ISkippableVideoAdListener skippableListener;
        private static INonSkippableVideoAdListener nonSkippableListener;

        /// <summary>
        /// Both permissions are granted at once without asking anyone, whereas the real SDK asks
        /// the user through Android's permission dialogs and reports the answer later.
        /// </summary>
        public static void requestAndroidMPermissions(IPermissionGrantedListener listener)
        {
            // 0 is Android's PERMISSION_GRANTED.
            listener.writeExternalStorageResponse(0);
            listener.accessCoarseLocationResponse(0);
        }

        public static void confirm(int adTypes)
        {
        }

        public static void initialize(string appKey, int adTypes)
        {
            Appodeal.adTypes = adTypes;
        }

        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener)
        {
            skippableListener = listener;
        }

        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
        {
            nonSkippableListener = listener;
        }

        public static bool show(int adType, string placement)
        {
            if ((adTypes & adType) == 0)
            {
                return false;
            }
            if (adType == BANNER_BOTTOM)
            {
                Debug.Log("Bottom banner shows: " + placement);
                return true;
            }
            // Failed to load, or shown, finished and closed.
            var l = skippableListener;
            var n = nonSkippableListener;
            var events = adType == SKIPPABLE_VIDEO
                ? new Action[] { l.onSkippableVideoFailedToLoad, l.onSkippableVideoShown, l.onSkippableVideoFinished, l.onSkippableVideoClosed }
                : new Action[] { n.onNonSkippableVideoFailedToLoad, n.onNonSkippableVideoShown, n.onNonSkippableVideoFinished, n.onNonSkippableVideoClosed };
            Debug.Log("Video asked for: " + placement + (deliversVideo ? ", shown" : ", none to show"));
            // The callbacks run synchronously inside show, before it returns, whereas the real SDK
            // calls them later from the ad's own events.
            foreach (var e in deliversVideo ? events[1..] : events[..1])
            {
                e();
            }
            return deliversVideo;
        }
    }

    public class UserSettings
    {
        public enum Alcohol { NEGATIVE }
        public enum Smoking { NEUTRAL }
        public enum Relation { SEARCHING }
        public enum Occupation { SCHOOL }

        // No ad network is reachable, so targeting keeps nothing.
        public UserSettings setUserId(string id) => this;
        public UserSettings setAge(int age) => this;
        public UserSettings setBirthday(string birthday) => this;
        public UserSettings setAlcohol(Alcohol alcohol) => this;
        public UserSettings setSmoking(Smoking smoking) => this;
        public UserSettings setRelation(Relation relation) => this;
        public UserSettings setInterests(string interests) => this;
        public UserSettings setOccupation(Occupation occupation) => this;
    }
}
