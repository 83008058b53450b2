// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass), a device stand-in for
// the calls that sharing makes: intents keep what they are given, java.io.File checks the real file,
// and the current activity, as on Android 7.0 and newer, refuses an intent that carries a file://
// uri, else prints the share sheet that would open.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string className;
        private readonly object[] args;
        private readonly List<string> extras = new List<string>();
        private string action;
        private string type;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            this.args = args;
        }

        /// <summary>Intent's ACTION_, EXTRA_ and FLAG_GRANT_READ_URI_PERMISSION with Android's values, and UnityPlayer.currentActivity.</summary>
        public T GetStatic<T>(string field)
        {
            if (field == "FLAG_GRANT_READ_URI_PERMISSION")
            {
                return (T)(object)1;
            }
            if (field == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            return (T)(object)(field.StartsWith("EXTRA_") ? "android.intent.extra." + field.Substring(6) : "android.intent.action." + field.Substring(7));
        }

        /// <summary>FileProvider.getUriForFile(context, authority, file): a content:// uri of the file's name under the "share" root.</summary>
        public T CallStatic<T>(string method, params object[] args)
        {
            return (T)(object)new AndroidJavaObject("android.net.Uri", "content://" + args[1] + "/share/" + Path.GetFileName((string)((AndroidJavaObject)args[2]).args[0]));
        }

        /// <summary>java.io.File's exists, and an Intent's setters and addFlags, which return the intent.</summary>
        public T Call<T>(string method, params object[] args)
        {
            switch (method)
            {
                case "exists":
                    return (T)(object)File.Exists((string)this.args[0]);
                case "setAction":
                    action = (string)args[0];
                    break;
                case "setType":
                    type = (string)args[0];
                    break;
                case "putExtra":
                    extras.Add("\n  " + args[0] + ": " + args[1]);
                    break;
                case "addFlags":
                    extras.Add("\n  flags: " + args[0]);
                    break;
            }
            return (T)(object)this;
        }

        /// <summary>The activity's startActivity(intent).</summary>
        public void Call(string method, params object[] args)
        {
            var intent = (AndroidJavaObject)args[0];
            if (string.Concat(intent.extras).Contains(": file://"))
            {
                throw new System.Exception("android.os.FileUriExposedException: a file:// uri exposed beyond app through Intent");
            }
            Debug.Log("Share sheet opens: " + intent.action + ", " + intent.type + string.Concat(intent.extras));
        }

        public override string ToString() => args.Length > 0 ? args[0].ToString() : className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
