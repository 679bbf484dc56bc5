// Stand-in for Unity's platform services: Unity Ads (every ad is "watched" to the end at once),
// Unity Analytics (events are logged and recorded), Game Center / Social (backed by the CloudOnce
// stand-in player) and the Android Java bridge (an in-memory model of the share-sheet intents).
using System;
using System.Collections.Generic;
using System.Linq;
using Trollpants.CloudOnce;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>
        /// Always true here; Unity Ads reports false until the placement has loaded.
        /// </summary>
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Advertisement: Show " + (placementId ?? "(default placement)") + " -> " + ShowResult.Finished);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<(string Name, Dictionary<string, object> Data)> Events =
            new List<(string Name, Dictionary<string, object> Data)>();

        /// <summary>
        /// Returns nothing here, unlike Unity, whose CustomEvent returns an AnalyticsResult; an
        /// empty name is dropped silently.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName)) return;
            var copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            Events.Add((customEventName, copy));
            Debug.Log("Analytics: CustomEvent " + customEventName + " " + string.Join(" ", copy.Select(kv => kv.Key + "=" + kv.Value)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static void ShowDefaultAchievementCompletionBanner(bool value) =>
            Debug.Log("GameCenterPlatform: ShowDefaultAchievementCompletionBanner " + value);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        sealed class StandInUser : ILocalUser
        {
            public bool authenticated => Cloud.IsSignedIn;
        }

        static readonly ILocalUser user = new StandInUser();
        public static ILocalUser localUser => user;

        /// <summary>
        /// Only logs; no UI opens.
        /// </summary>
        public static void ShowAchievementsUI() =>
            Debug.Log("Social: ShowAchievementsUI for " + Cloud.PlayerDisplayName + ", unlocked: " + string.Join(", ", Cloud.Achievements.Unlocked));
    }

    // A Java object on the phone. Intents keep their action, type and extras; every call is recorded.
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();
        public static readonly List<string> StartedActivities = new List<string>();

        const string IntentClass = "android.content.Intent";
        readonly string ClassName;
        string Action, Type;
        readonly Dictionary<string, object> Extras = new Dictionary<string, object>();
        string text; // string form, e.g. the uri of an android.net.Uri

        public AndroidJavaObject(string className, params object[] args) : this(className, "new " + className + Args(args), true) { }

        protected AndroidJavaObject(string className, string origin, bool record)
        {
            ClassName = className;
            if (record) Calls.Add(origin);
        }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public T Call<T>(string methodName, params object[] args) => Convert<T>(Invoke(methodName, args), ClassName + "." + methodName + Args(args));

        public T CallStatic<T>(string methodName, params object[] args)
        {
            string what = ClassName + "." + methodName + Args(args);
            Calls.Add(what);
            object result = null;
            if (ClassName == "android.net.Uri" && methodName == "parse" && args.Length > 0)
                result = new AndroidJavaObject("android.net.Uri", what, false) { text = args[0]?.ToString() };
            else if (ClassName == IntentClass && methodName == "createChooser" && args.Length > 0)
            {
                var chooser = new AndroidJavaObject(IntentClass, what, false) { Action = "android.intent.action.CHOOSER" };
                chooser.Extras["android.intent.extra.INTENT"] = args[0];
                if (args.Length > 1) chooser.Extras["android.intent.extra.TITLE"] = args[1];
                result = chooser;
            }
            return Convert<T>(result, what);
        }

        public T GetStatic<T>(string fieldName)
        {
            string what = ClassName + "." + fieldName;
            Calls.Add(what);
            object result = fieldName;
            if (ClassName == IntentClass && fieldName.StartsWith("ACTION_"))
                result = "android.intent.action." + fieldName.Substring(7);
            else if (ClassName == IntentClass && fieldName.StartsWith("EXTRA_"))
                result = "android.intent.extra." + fieldName.Substring(6);
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) result = null;
            return Convert<T>(result, what);
        }

        /// <summary>
        /// Methods other than these four do nothing and return null, where Unity calls the Java
        /// method.
        /// </summary>
        object Invoke(string methodName, object[] args)
        {
            Calls.Add(ClassName + "." + methodName + Args(args));
            switch (methodName)
            {
                case "setAction": Action = args.Length > 0 ? args[0]?.ToString() : null; return this;
                case "setType": Type = args.Length > 0 ? args[0]?.ToString() : null; return this;
                case "putExtra": if (args.Length > 1 && args[0] != null) Extras[args[0].ToString()] = args[1]; return this;
                // Only recorded; no activity starts.
                case "startActivity": if (args.Length > 0) StartActivity(args[0] as AndroidJavaObject); return null;
                default: return null;
            }
        }

        static void StartActivity(AndroidJavaObject intent)
        {
            if (intent == null) return;
            object title = null;
            if (intent.Action == "android.intent.action.CHOOSER" && intent.Extras.TryGetValue("android.intent.extra.INTENT", out object inner) && inner is AndroidJavaObject target)
            {
                intent.Extras.TryGetValue("android.intent.extra.TITLE", out title);
                intent = target;
            }
            intent.Extras.TryGetValue("android.intent.extra.TEXT", out object txt);
            intent.Extras.TryGetValue("android.intent.extra.STREAM", out object stream);
            string line = "startActivity action=" + intent.Action + " type=" + intent.Type + " text=" + txt + " stream=" + stream
                + (title != null ? " chooser=" + title : "");
            StartedActivities.Add(line);
            Debug.Log("AndroidJava: " + line);
        }

        /// <summary>
        /// A result of type AndroidJavaObject that is not modeled becomes a new empty object named
        /// after the call, not a Java value.
        /// </summary>
        static T Convert<T>(object result, string origin)
        {
            if (result is T t) return t;
            if (typeof(T) == typeof(string)) return (T)(object)result?.ToString();
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(origin, origin, false);
            return default(T);
        }

        static string Args(object[] args) => "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")";

        public override string ToString()
        {
            if (text != null) return text;
            if (Action == null && Type == null && Extras.Count == 0) return ClassName;
            return ClassName + "{action=" + Action + ", type=" + Type + ", extras=" + Extras.Count + "}";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, "class " + className, true) { }
    }
}
