using System;
using System.IO;
using System.Linq;
using Host;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the game's scene as host/ builds it, in a data folder of its own.
    /// </summary>
    public class TestKit
    {
        public readonly string DataPath;
        public SceneKit Scene;

        /// Every test's data folder lives under one folder of this run; the folders of earlier runs,
        /// whose process is gone, are removed.
        static readonly string Root = MakeRoot();

        static string MakeRoot()
        {
            foreach (string old in Directory.GetDirectories(Path.GetTempPath(), "gametests-*"))
            {
                int pid;
                if (int.TryParse(Path.GetFileName(old).Substring(10), out pid) && !System.Diagnostics.Process.GetProcesses().Any(p => p.Id == pid))
                    Directory.Delete(old, true);
            }
            return Path.Combine(Path.GetTempPath(), "gametests-" + Environment.ProcessId);
        }

        public TestKit(string dataPath = null)
        {
            DataPath = dataPath ?? Path.Combine(Root, Guid.NewGuid().ToString("N"));
        }

        /// Starts the game and runs it until the curtains have opened on the round screen. With a
        /// content host ("host:port" of a content server) frames keep up with the real clock, so the
        /// server can answer during the splash.
        public TestKit Start(float seconds = 3f, string contentHost = null)
        {
            Engine.NewScene(DataPath);
            Engine.RealTime = contentHost != null;
            Engine.ContentHost = contentHost ?? "127.0.0.1:9";
            Scene = GameScene.Build();
            Engine.Run(seconds);
            return this;
        }

        /// Runs play on a copy of the game's Resources folder that change has edited.
        public static void WithResources(Action<string> change, Action play)
        {
            string original = Resources.Root, copy = Path.Combine(Root, Guid.NewGuid().ToString("N") + "-res");
            foreach (string f in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(copy, Path.GetRelativePath(original, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            change(copy);
            Resources.Root = copy;
            try { play(); }
            finally { Resources.Root = original; }
        }

        public TestKit Do(string command)
        {
            Program.Run(Scene, command);
            return this;
        }

        public string Show() { return Program.Show(Scene); }
        public static GameObject Find(string name) { return Engine.Find(name); }
        public static string Text(string name) { return Find(name).GetComponent<Text>().text; }
        public static bool Active(string name) { return Find(name).activeInHierarchy; }

        /// Opens the first topic and steps through the round tutorial that its first choice shows.
        public TestKit PickTopic(int topic = 0)
        {
            Do("tap SelectTopic" + topic);
            while (Singleton<TutorialManager>.Instance.tutorialActive)
                Do("tap ButtonNextTutorial");
            return this;
        }

        /// The card on the round screen that shows the given question.
        public static string CardFor(string questionId)
        {
            return Singleton<RoundManager>.Instance.roundCards.First(c => c.questionID == questionId).name;
        }

        /// Opens the card of a question and passes the question tutorial.
        public TestKit OpenCard(string questionId)
        {
            Do("tap " + CardFor(questionId));
            while (Singleton<TutorialManager>.Instance.tutorialActive)
                Do("tap ButtonNextTutorial");
            return this;
        }

        /// Types a text on the keyboard, letter keys only.
        public TestKit Type(string text)
        {
            foreach (char c in text.ToUpperInvariant())
                if (c >= 'A' && c <= 'Z')
                    Do("tap " + c);
            return this;
        }

        public static GameManager.GameMode Mode { get { return Singleton<GameManager>.Instance.gameMode; } }
    }
}
