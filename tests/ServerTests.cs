/*
 * Runs the game against python3's http.server serving a temporary copy of the stub content, then
 * checks the results. The version check shows the intro hint, stores the bundle version under
 * "ABV" and enables analytics. The bundle is downloaded, cached, reused, fetched again when the
 * version rises, and kept when a fetch fails. With no server, or with a rejected version3.json,
 * the game uses its built-in topics. Each test makes its own Server in a using block, so it gets a
 * fresh port and folder, and both are released after the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using StandIn;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Tests
{
    /// The content server's stand-in (stubs/server): the version check, the card bundle, and the game without it.
    public class ServerTests
    {
        /// python3's http.server on a free port of 127.0.0.1, serving a temporary copy of stubs/server/GSData3.
        sealed class Server : IDisposable
        {
            /// <summary>
            /// A Guid in the folder name keeps each Server's copy apart, so a test can edit or
            /// delete served files freely.
            /// </summary>
            readonly string root = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N"));
            readonly Process process;
            public readonly string Host;
            public string VersionFile { get { return Path.Combine(root, "GSData3", "version3.json"); } }

            public Server()
            {
                // Walks up from the test binaries until the folder holding Game.slnx, the
                // repository root, is found.
                string repo = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(repo, "Game.slnx")))
                    repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
                // Files are copied, not served in place, so edits to version3.json and deleted
                // bundles never reach stubs/server.
                Directory.CreateDirectory(Path.Combine(root, "GSData3"));
                foreach (string f in Directory.GetFiles(Path.Combine(repo, "stubs", "server", "GSData3")))
                    File.Copy(f, Path.Combine(root, "GSData3", Path.GetFileName(f)));

                // Binding port 0 makes the OS pick a free port; the listener is stopped so python3
                // can bind that port next.
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                Host = "127.0.0.1:" + port;
                // python3 serves its working directory, so /GSData3/version3.json maps to the
                // copied file.
                process = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1")
                    { WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true });
                // Draining both redirected streams asynchronously keeps python3 from blocking on a
                // full pipe.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Waits (at most 10 s) until the server answers; that also readies the HTTP client code.
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
                    for (Stopwatch sw = Stopwatch.StartNew(); ; System.Threading.Thread.Sleep(50))
                    {
                        // The first catch retries every 50 ms while under 10 s and the process
                        // lives. The second catch runs once either limit is hit; it cleans up
                        // itself because a throwing constructor leaves nothing for using to
                        // dispose.
                        try { client.GetByteArrayAsync("http://" + Host + "/GSData3/version3.json").Wait(); break; }
                        catch (Exception) when (sw.Elapsed.TotalSeconds < 10 && !process.HasExited) { }
                        catch (Exception) { Dispose(); throw; }
                    }
            }

            public void Dispose()
            {
                if (!process.HasExited)
                    process.Kill();
                // Waiting for exit lets the process release the folder before it is deleted.
                process.WaitForExit();
                Directory.Delete(root, true);
            }
        }

        static bool ViewCardPosted(TestKit game)
        {
            // Counting events beforehand lets the check see only events raised by opening the
            // card.
            int before = Analytics.Events.Count;
            game.PickTopic().OpenCard("101");
            Assert.Equal(GameManager.GameMode.View, TestKit.Mode);
            return Analytics.Events.Skip(before).Any(e => e.Name == "ViewCard");
        }

        [Fact]
        public void VersionCheckShowsIntroSetsAnalyticsMaskAndStoresBundleVersion()
        {
            using (Server server = new Server())
            {
                // With a host, TestKit keeps frames on the real clock, so the server can answer
                // during the 3 s run.
                TestKit game = new TestKit().Start(3f, server.Host);
                Assert.True(TestKit.Active("HintPanel"));
                Assert.Equal("Welcome!", TestKit.Text("HintTitle"));
                Assert.Equal("New cards from the server!\nTap a card to start.", TestKit.Text("HintBody"));
                // 1 is the bundleVersion in the stub's version3.json.
                Assert.Equal(1, PlayerPrefs.GetInt("ABV"));
                game.Do("tap ButtonCloseHint");
                Assert.True(ViewCardPosted(game)); // mask 255
                game.Do("press Escape").Do("tap ButtonSettings");
                Assert.Equal("Version: 3.0_standin_1", TestKit.Text("VersionText"));
            }
        }

        [Fact]
        public void BundleIsDownloadedCachedReusedAndDownloadedAgainForANewVersion()
        {
            using (Server server = new Server())
            {
                TestKit game = new TestKit().Start(3f, server.Host);
                Assert.Contains("SetBundlesLoadsComplete LoadOK", Engine.Log);
                Assert.True(File.Exists(Path.Combine(game.DataPath, "BundleData")));
                Assert.Equal("Server Movie Stars", TestKit.Text("TopicTitle"));

                // Starting the same TestKit again reuses its DataPath, so the cached BundleData is
                // found and nothing is downloaded.
                game.Start(3f, server.Host);
                Assert.Contains("SetBundlesLoadsComplete UptoDate", Engine.Log);
                Assert.Equal("Server Movie Stars", TestKit.Text("TopicTitle"));

                // Raising the served bundleVersion from 1 to 2 forces a fresh download on the next
                // start.
                File.WriteAllText(server.VersionFile, File.ReadAllText(server.VersionFile).Replace("\"bundleVersion\": 1", "\"bundleVersion\": 2"));
                game.Start(3f, server.Host);
                Assert.Contains("SetBundlesLoadsComplete LoadOK", Engine.Log);
                Assert.Equal(2, PlayerPrefs.GetInt("ABV"));

                // A failed download keeps the old bundle and its version, so the next start tries again.
                File.WriteAllText(server.VersionFile, File.ReadAllText(server.VersionFile).Replace("\"bundleVersion\": 2", "\"bundleVersion\": 3"));
                // Without this file the download for version 3 fails.
                File.Delete(Path.Combine(Path.GetDirectoryName(server.VersionFile), "cardbundleAndroid3"));
                game.Start(3f, server.Host);
                Assert.Contains(Engine.Log, l => l.StartsWith("SetBundlesLoadsComplete LoadError:"));
                Assert.Equal("Server Movie Stars", TestKit.Text("TopicTitle"));
                Assert.Equal(2, PlayerPrefs.GetInt("ABV"));
            }
        }

        [Fact]
        public void WithoutServerTheGameUsesResources()
        {
            TestKit game = new TestKit().Start();
            Assert.Equal("Movie Stars", TestKit.Text("TopicTitle"));
            Assert.False(File.Exists(Path.Combine(game.DataPath, "BundleData")));
            Assert.False(ViewCardPosted(game)); // mask 0
        }

        /// <summary>
        /// Covers an empty file, a truncated one, and well-formed JSON that the game still rejects.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("{ \"bundleVersion\": 1, oops")]
        [InlineData("{ \"bundleVersion\": 1, \"analyticsMask\": 255 }")]
        public void WithInvalidVersionJsonTheGameUsesResources(string json)
        {
            using (Server server = new Server())
            {
                File.WriteAllText(server.VersionFile, json);
                TestKit game = new TestKit().Start(3f, server.Host);
                // Even a rejected version file logs UptoDate; no bundle is saved and no ABV key is
                // written.
                Assert.Contains("SetBundlesLoadsComplete UptoDate", Engine.Log);
                Assert.Equal("Movie Stars", TestKit.Text("TopicTitle"));
                Assert.False(File.Exists(Path.Combine(game.DataPath, "BundleData")));
                Assert.False(PlayerPrefs.HasKey("ABV"));
            }
        }
    }
}
