// Stand-in for the Trollpants CloudOnce sign-in, achievements and cloud save services: a local
// stand-in player signs in, cloud variables are saved as small JSON files (a local copy and a
// per-player "cloud" copy) in Application.persistentDataPath, and events are raised synchronously.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Trollpants.CloudOnce
{
    public class CloudRequestResult<T>
    {
        readonly T result;
        readonly string error;
        public CloudRequestResult(T result, string error = null) { this.result = result; this.error = error; }
        public override string ToString() => !string.IsNullOrEmpty(error) ? "CloudRequestResult(" + result + ", error: " + error + ")" : "CloudRequestResult(" + result + ")";
    }

    public static class CloudVariables
    {
        public static int TokenCountCloud { get; set; } = 20;
        public static string QuestionStatusCloud { get; set; } = string.Empty;
        public static int RandomSeedCloud { get; set; } = -1;
        public static string UserIDCloud { get; set; } = string.Empty;

        internal static void SetDefaults()
        {
            TokenCountCloud = 20; QuestionStatusCloud = string.Empty; RandomSeedCloud = -1; UserIDCloud = string.Empty;
        }
    }

    public static class Cloud
    {
        public static event Action<bool> OnSignedInChanged;
        public static event Action OnSignInFailed;
        public static event Action OnInitializeComplete;
        public static event Action<bool> OnCloudLoadComplete;
        public static event Action<bool> OnCloudSaveComplete;

        // The stand-in player who signs in, and whether the sign-in service answers at all (false: no
        // answer comes, as with no network, so the game's own sign-in timeout applies).
        const string LocalPlayerName = "Player";
        const string LocalPlayerId = "local-player-1";
        public static bool SignInAvailable { get; set; } = true;

        // Set by the game; saves carry no time stamp here, so it changes nothing.
        public static bool forceSaveValuesTimeStampToOld;
        public static bool IsSignedIn { get; private set; }
        public static string PlayerDisplayName => IsSignedIn ? LocalPlayerName : string.Empty;
        public static string PlayerID => IsSignedIn ? LocalPlayerId : string.Empty;
        static bool cloudSaveEnabled = true;

        public static void Initialize(bool cloudSaveEnabled, bool autoSignIn, bool autoCloudLoad)
        {
            Cloud.cloudSaveEnabled = cloudSaveEnabled;
            Debug.Log("CloudOnce: Initialize cloudSave=" + cloudSaveEnabled + " autoSignIn=" + autoSignIn + " autoCloudLoad=" + autoCloudLoad);
            if (autoSignIn) TrySignIn();
            OnInitializeComplete?.Invoke();
            if (autoCloudLoad) Storage.Load();
        }

        public static void SignIn(bool autoCloudLoad, Action<bool> callback)
        {
            bool ok = TrySignIn();
            if (ok && autoCloudLoad) Storage.Load();
            callback?.Invoke(ok);
        }

        public static void SignOut()
        {
            if (!IsSignedIn) return;
            Debug.Log("CloudOnce: " + LocalPlayerName + " signed out");
            IsSignedIn = false;
            OnSignedInChanged?.Invoke(false);
        }

        static bool TrySignIn()
        {
            if (IsSignedIn) return true;
            if (!SignInAvailable)
            {
                Debug.Log("CloudOnce: sign-in service does not answer");
                return false;
            }
            IsSignedIn = true;
            Debug.Log("CloudOnce: signed in as " + LocalPlayerName + " (" + LocalPlayerId + ")");
            OnSignedInChanged?.Invoke(true);
            return true;
        }

        // Restores all static state: signed out, default variables, no handlers, no achievements.
        public static void Reset()
        {
            IsSignedIn = false;
            SignInAvailable = true;
            forceSaveValuesTimeStampToOld = false; cloudSaveEnabled = true;
            OnSignedInChanged = null; OnSignInFailed = null; OnInitializeComplete = null;
            OnCloudLoadComplete = null; OnCloudSaveComplete = null;
            CloudVariables.SetDefaults();
            Achievements.Unlocked.Clear();
        }

        public static class Storage
        {
            sealed class Saved
            {
                public int TokenCountCloud { get; set; }
                public string QuestionStatusCloud { get; set; }
                public int RandomSeedCloud { get; set; }
                public string UserIDCloud { get; set; }
            }

            public static string LocalPath => Path.Combine(Application.persistentDataPath, "cloudonce_local.json");
            static string CloudPath => Path.Combine(Application.persistentDataPath, "cloudonce_cloud_" + LocalPlayerId + ".json");

            public static void Save()
            {
                var data = new Saved
                {
                    TokenCountCloud = CloudVariables.TokenCountCloud, QuestionStatusCloud = CloudVariables.QuestionStatusCloud,
                    RandomSeedCloud = CloudVariables.RandomSeedCloud, UserIDCloud = CloudVariables.UserIDCloud
                };
                string json = JsonSerializer.Serialize(data);
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(LocalPath, json);
                string where = "local";
                if (IsSignedIn && cloudSaveEnabled) { File.WriteAllText(CloudPath, json); where = "local+cloud"; }
                Debug.Log("CloudOnce: Save (" + where + ") tokens=" + data.TokenCountCloud + " seed=" + data.RandomSeedCloud + " user=" + data.UserIDCloud);
                OnCloudSaveComplete?.Invoke(true);
            }

            public static void Load()
            {
                string path = IsSignedIn && cloudSaveEnabled ? CloudPath : LocalPath;
                bool found = false;
                if (File.Exists(path))
                {
                    try
                    {
                        var data = JsonSerializer.Deserialize<Saved>(File.ReadAllText(path));
                        if (data != null)
                        {
                            CloudVariables.TokenCountCloud = data.TokenCountCloud;
                            CloudVariables.QuestionStatusCloud = data.QuestionStatusCloud ?? string.Empty;
                            CloudVariables.RandomSeedCloud = data.RandomSeedCloud;
                            CloudVariables.UserIDCloud = data.UserIDCloud ?? string.Empty;
                            found = true;
                        }
                    }
                    catch (JsonException e) { Debug.Log("CloudOnce: unreadable save " + path + ": " + e.Message); }
                }
                Debug.Log("CloudOnce: Load " + Path.GetFileName(path) + (found ? " found" : " not found"));
                OnCloudLoadComplete?.Invoke(found);
            }

            public static void DeleteLocal()
            {
                if (File.Exists(LocalPath)) File.Delete(LocalPath);
                Debug.Log("CloudOnce: DeleteLocal");
            }

            public static void DeleteAll()
            {
                if (File.Exists(LocalPath)) File.Delete(LocalPath);
                if (File.Exists(CloudPath)) File.Delete(CloudPath);
                CloudVariables.SetDefaults();
                Debug.Log("CloudOnce: DeleteAll");
            }
        }

        public static class Achievements
        {
            public static readonly List<string> Unlocked = new List<string>();

            /// <summary>
            /// Unlocks are only kept in this list for the session. CloudOnce reports them to the
            /// platform's game service.
            /// </summary>
            public static void UnlockAchievement(string id, Action<CloudRequestResult<bool>> onComplete)
            {
                if (!IsSignedIn)
                {
                    Debug.Log("CloudOnce: UnlockAchievement " + id + " failed, not signed in");
                    onComplete?.Invoke(new CloudRequestResult<bool>(false, "not signed in"));
                    return;
                }
                if (!Unlocked.Contains(id)) Unlocked.Add(id);
                Debug.Log("CloudOnce: UnlockAchievement " + id);
                onComplete?.Invoke(new CloudRequestResult<bool>(true));
            }

            /// <summary>
            /// This only logs. CloudOnce's ShowOverlay opens the platform's achievements screen.
            /// </summary>
            public static void ShowOverlay() =>
                Debug.Log("CloudOnce: achievements overlay, unlocked: " + (Unlocked.Count == 0 ? "none" : string.Join(", ", Unlocked)));
        }
    }
}
