// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass), a device stand-in for
// the calls that sharing makes: intents keep what they are given, java.io.File checks the real file,
// and the current activity prints the share sheet that would open.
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

        /// <summary>Intent's ACTION_ and EXTRA_ names with Android's values, and UnityPlayer.currentActivity.</summary>
        public T GetStatic<T>(string field)
        {
            if (field == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject("android.app.Activity");
            }
            return (T)(object)(field.StartsWith("EXTRA_") ? "android.intent.extra." + field.Substring(6) : "android.intent.action." + field.Substring(7));
        }

        /// <summary>Uri.fromFile: a file:// uri of the file's path.</summary>
        public T CallStatic<T>(string method, params object[] args)
        {
            return (T)(object)new AndroidJavaObject("android.net.Uri", "file://" + ((AndroidJavaObject)args[0]).args[0]);
        }

        /// <summary>java.io.File's exists, and an Intent's setters, which return the intent.</summary>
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
            }
            return (T)(object)this;
        }

        /// <summary>The activity's startActivity(intent).</summary>
        public void Call(string method, params object[] args)
        {
            var intent = (AndroidJavaObject)args[0];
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
