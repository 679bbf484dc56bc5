using System;
using System.IO;
using System.Linq;
using Host;
using StandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// The tools' scene in a working folder of its own: the Windows paths are in it.
    public class ToolsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "toolstest-" + Guid.NewGuid().ToString("N"));
        readonly string oldDir = Environment.CurrentDirectory;
        readonly SceneKit scene;

        public ToolsTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            Engine.NewScene(Path.Combine(dir, "data"));
            Engine.RealTime = false;
            Engine.ContentHost = "127.0.0.1:9";
            scene = ToolsScene.Build();
            Engine.Step();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDir;
            Directory.Delete(dir, true);
        }

        string Do(string command) => Program.Run(scene, command);
        static string Data(string name) => Application.dataPath + "/" + name;
        static string[] Lines(string path) => File.ReadAllLines(path).Where(l => l.Length > 0).ToArray();
        static QuestionManager Qm => Singleton<QuestionManager>.Instance;
        static ScreenGrabManager2 Grab => Object.FindObjectOfType<ScreenGrabManager2>();
        static int Int(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        /// A PNG's width and height, from its signature and IHDR chunk.
        static (int, int) PngSize(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }, b.Take(16));
            return (Int(b, 16), Int(b, 20));
        }

        /// The share sheet's last start (its path is this test's own), as the Android stand-in has it.
        static void AssertShared(string text, string path, string via)
        {
            Assert.Equal("startActivity action=android.intent.action.SEND type=image/png text=" + text
                + "#GuessyStars @GuessyStars stream=file://" + path + " chooser=" + via, AndroidJavaObject.StartedActivities.Last());
        }

        [Fact]
        public void ProcessPalettesDrawsFirstModelsIntoSheetAndCountsVoxels()
        {
            TestKit.Find("SimpleScreenGrab").SetActive(false); // its Space capture is tested below
            ProcessPalettes pp = Object.FindObjectOfType<ProcessPalettes>();
            Assert.Equal(256, pp.psPalette.particleCount); // the palette view is full before any model
            // 22 questions: a short run (the sheet is rewritten each model) that wraps a row of 21.
            string[] ids = Qm.keyList.Take(22).ToArray();
            foreach (string id in Qm.keyList.Skip(22))
                Qm.questionDictionary.Remove(id);
            Do("press Space");
            Do("wait 0.5"); // a model a frame

            // Every first model is the person, cells from the top left; the next cell is empty.
            string sheet = Data("CardTextures/Resources/CardImages.png");
            Assert.Equal((512, 512), PngSize(sheet));
            Assert.Equal(pp.bigTexture.EncodeToPNG(), File.ReadAllBytes(sheet));
            Color[] px = pp.iconTexture.GetPixels();
            Assert.Equal(186, px.Count(c => c.a == 1f));
            for (int i = 0; i <= 22; i++)
                Assert.Equal(i < 22 ? px : new Color[576], Enumerable.Range(0, 576)
                    .Select(p => pp.bigTexture.GetPixel(i % 21 * 24 + p % 24, (20 - i / 21) * 24 + p / 24)));
            string counts = @"c:\users\devuser2\desktop\VoxelCounts.txt";
            Assert.Equal(ids.Select((id, i) => "944," + i + "person|" + id), File.ReadAllLines(counts));

            // Palette view: 16x16, magenta as no colour was collected (only uncalled LoadVoxel does).
            ParticleSystem.Particle[] view = new ParticleSystem.Particle[256];
            Assert.Equal(256, pp.psPalette.GetParticles(view));
            Assert.All(view, p => Assert.Equal(Color.magenta, p.startColor));
            Assert.Equal(943, pp.ps.particleCount);

            // doBigFile off: a PNG and a JPG an icon, named by the encoded id (digits encode as is).
            pp.doBigFile = false;
            Do("press Space");
            Do("wait 0.5");
            foreach (string id in ids)
            {
                string icon = Data("cardtextures/resources/Single/i_" + id);
                Assert.Equal((24, 24), PngSize(icon + ".png"));
                Assert.Equal(0xD8FF, BitConverter.ToUInt16(File.ReadAllBytes(icon + ".jpg")));
            }
            // The second run, too, starts at the top-left cell.
            Assert.Equal(px, Enumerable.Range(0, 576).Select(p => pp.bigTexture.GetPixel(p % 24, 20 * 24 + p / 24)));
        }

        [Fact]
        public void MakeXCopyBatchFileCopiesEveryQuestionsModels()
        {
            string csv = @"C:\Users\devuser\Dropbox\CelebritySquares\Questions\CelebQuestionsV3.csv";
            File.WriteAllText(csv, File.ReadAllText(csv).Replace("\n102,", "\n\n102,") + "\n"); // blank lines are skipped
            Do("call ProcessPalettes MakeXCopyBatchFile");
            string[] bat = Lines(@"C:\Users\devuser\Dropbox\CelebritySquares\Questions\copyusedfilesV3.bat");
            string dest = Application.dataPath.Replace("/", "\\") + "\\Resources\\";
            string celebs = @"copy /Y C:\Users\devuser\Dropbox\Draredex\MagicaVoxel\vox\celebs\";
            string[] models = bat.Where(l => l.EndsWith(".bytes") && !l.EndsWith("*.bytes")).ToArray();
            Assert.Equal(celebs + "vox.vox " + dest + "vox.bytes", models[0]); // the CSV's header row
            Assert.Equal(48, models.Count(l => l == celebs + "person.vox " + dest + "person.bytes"));
            Assert.Equal(8, models.Count(l => l == celebs + "prop.vox " + dest + "prop.bytes"));
            Assert.Equal(1 + 48 + 8, models.Length);
            Assert.Equal("pause", bat.Last());
        }

        [Fact]
        public void CopyFilesWritesXcopyLinesWithEncodedNames()
        {
            Do("call CopyFiles CreateCopyBatchFile");
            string[] lines = Lines(@"C:\Users\DevUser\Dropbox\CelebritySquares\Questions\copyusedfiles.txt");
            // The header row, 101 "person", 102 "person|#prop".
            Assert.Equal(new[] { "xcopy vox u75//0", "xcopy person oyL67w//0", "xcopy person oyL67w//0", "xcopy prop oL7o//1" }, lines.Take(4));
            Assert.Equal(1 + 48 + 8, lines.Length);
            EncodeManager em = Singleton<EncodeManager>.Instance;
            Assert.All(lines, l => { string[] w = l.Split(' ', '/'); Assert.Equal(w[1], em.DecodeMyString(w[2])); });
        }

        [Fact]
        public void SimpleScreenGrabCapturesActiveQuestionOnSpace()
        {
            Do("call QuestionManager InitialiseQuestionUI 103"); // Maximilian~Stonebridge
            Do("press Space");
            Assert.Equal((2160, 3840), PngSize(@"c:\users\someuser\pictures\newscreengrabs\MaximilianStonebridge_1080x1920_x2_0.png"));
        }

        [Fact]
        public void ScreenGrabManager2CapturesOnGAndVictoriesByAnswerAndAngle()
        {
            Do("call QuestionManager InitialiseQuestionUI 101");
            Qm.answerStatus["101"].SetRevealedClue(0);
            Qm.answerStatus["101"].SetRevealedClue(1);
            Do("press G");
            Engine.Step(); // the capture is two frames later
            string path = Application.persistentDataPath + "/GuessyStars.png";
            Assert.Equal((1080, 1920), PngSize(path));
            Assert.Equal("Who is this movie star?", TestKit.Text("GrabTitle"));
            Assert.Equal("Starred in\nMidnight Harbour", TestKit.Text("GrabCluePanel0Text"));
            Assert.False(TestKit.Active("GrabCluePanel2"));
            Assert.Equal(Grab.clueCameraPosition[1].position, Grab.viewCamera.transform.position);
            AssertShared("Help me identify this star in Guessy Stars...", path, "Ask for help via");

            // Victories: named by the answer and the angle before the character turns by increment.
            Do("call QuestionManager InitialiseQuestionUI 103");
            Do("call ScreenGrabManager2 SaveScreenShot_ShareVictory");
            Engine.Step();
            Assert.Equal((1080, 1920), PngSize(Data("MAXIMILIAN_STONEBRIDGE_b45.png")));
            Assert.Equal(315f, Grab.character.transform.eulerAngles.y, 3);
            Assert.Equal(-40f, Grab.anglecurrent);
            Grab.anglecurrent = 0f;
            Do("call ScreenGrabManager2 SaveScreenShot_ShareVictory");
            Engine.Step();
            Assert.True(File.Exists(Data("MAXIMILIAN_STONEBRIDGE_b0.png")));
            Grab.anglecurrent = 45f; // past -anglemin it goes back to anglemin
            Do("call ScreenGrabManager2 SaveScreenShot_ShareVictory");
            Engine.Step();
            path = Data("MAXIMILIAN_STONEBRIDGE45.png");
            Assert.Equal((1080, 1920), PngSize(path));
            Assert.Equal(45f, Grab.character.transform.eulerAngles.y, 3);
            Assert.Equal(-45f, Grab.anglecurrent);
            AssertShared("I guessed this star in Guessy Stars. Can you? ", path, "Tell your friends via");
        }
    }
}
