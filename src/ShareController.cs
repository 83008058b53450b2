/*
 * Android sharing helpers: PrepareImage copies the icon texture from Resources into persistent
 * storage as a PNG, and ShareImage later sends that file with text through an ACTION_SEND intent.
 * PrepareImage must run first for the image to be attached.
 */
using System;
using System.IO;
using UnityEngine;

public class ShareController : MonoBehaviour
{
    public static void PrepareImage()
    {
        try
        {
            var image = Resources.Load<Texture2D>("icon");
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/icon.png", image.EncodeToPNG());
            Debug.Log(Application.persistentDataPath);
        }
        catch (Exception e)
        {
            // Any failure, such as a missing or unreadable texture, is only logged, and no file is
            // left to share.
            Debug.Log("Fail save image to storage: " + e.Message);
        }
    }
    public static void ShareImage(string imageFileName, string subject, string title, string message)
    {
        // These calls go through Unity's Java bridge, so this method works only in an Android
        // player.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        var actionSend = intentClass.GetStatic<string>("ACTION_SEND");

        intentObject.Call<AndroidJavaObject>("setAction", actionSend);
        intentObject.Call<AndroidJavaObject>("setType", "image/*");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        // Android 7.0 and newer refuse a file:// uri in an intent, so the file goes out as a content://
        // uri of the FileProvider declared in Plugins/Android, which the receiver is granted to read.
        AndroidJavaClass fileProviderClass = new AndroidJavaClass("androidx.core.content.FileProvider");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imageFileName);
        // The authority string is the app identifier plus .fileprovider.
        AndroidJavaObject uriObject = fileProviderClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, Application.identifier + ".fileprovider", fileObject);

        bool fileExist = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist);

        // Without the file, the intent still goes out with text only.
        if (fileExist)
        {
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("addFlags", intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));
        }

        // Starts the intent directly rather than through a chooser.
        currentActivity.Call("startActivity", intentObject);
    }
}
