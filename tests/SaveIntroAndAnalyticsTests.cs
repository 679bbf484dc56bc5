/*
 * Checks three things that run through other game code: an old binary save converted into the
 * current save on the first start, the intro progress text animating its dots on the engine clock,
 * and the SessionData analytics event counting token purchases per pack. Each test works only
 * through TestKit and the scene.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StandIn;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using static Tests.TestKit;

namespace Tests
{
    /// The old save's conversion, the intro progress text and the session's analytics counts, each
    /// through the code that calls it.
    public class SaveIntroAndAnalyticsTests
    {
        [Fact]
        public void AnOldSaveGameIsConvertedOnce()
        {
            TestKit game = new TestKit();
            Directory.CreateDirectory(game.DataPath);
            // The old save is written with BinaryFormatter. Its obsolete warning is switched off
            // just around this one call.
            using (FileStream f = File.Create(Path.Combine(game.DataPath, "savegame.gd")))
#pragma warning disable SYSLIB0011
                new BinaryFormatter().Serialize(f, new SaveData { TC = 42, AS = "Q" });
#pragma warning restore SYSLIB0011
            game.Start();
            // After conversion, TC's 42 shows as the token balance and AS marks question 101
            // answered.
            Assert.Equal("42", Text("TokenBalance"));
            Assert.True(Singleton<QuestionManager>.Instance.HasBeenAnswered("101"));

            game.PickTopic().OpenCard("102").Do("tap ButtonClue").Do("tap ButtonClue_0");
            // Spending one clue makes 41, and that survives a restart, so the old file is not
            // converted again over the newer save.
            new TestKit(game.DataPath).Start();
            Assert.Equal("41", Text("TokenBalance"));
        }

        [Fact]
        public void TheIntroProgressSuffixGrowsByADotAndWraps()
        {
            TestKit game = new TestKit().Start(0);
            Singleton<IntroScreenProgress>.Instance.SetProgressText("Loading");
            Engine.Step(0.01f);
            Assert.Equal("Loading", Text("IntroProgressText"));
            // Each 0.2 s step adds a dot, up to three, and the fourth step goes back to none.
            string[] seen = Enumerable.Range(0, 4).Select(i => { Engine.Step(0.2f); return Text("IntroProgressText"); }).ToArray();
            Assert.Equal(new[] { "Loading.", "Loading..", "Loading...", "Loading" }, seen);
            Engine.Step(0.2f);
            // New text replaces the base and starts again without dots.
            Singleton<IntroScreenProgress>.Instance.SetProgressText("Ready");
            Engine.Step(0.01f);
            Assert.Equal("Ready", Text("IntroProgressText"));
        }

        [Fact]
        public void SessionDataCountsEachTokenPackUnderItsOwnLevel()
        {
            TestKit game = new TestKit().Start().PickTopic();
            Singleton<AnalyticsManager>.Instance.SetAnalyticsBitMask(1);
            // Mask 1 lets SessionData through. Packs 2 and 3 each count once, under tokens1 and
            // tokens2, while tokens0 stays 0.
            game.Do("tap ButtonGetTokens").Do("tap ButtonBuyTokens2").Do("tap ButtonBuyTokens3").Do("tap ButtonBack_Tokens");
            // Escape then Yes confirms quitting, and that is when SessionData is posted.
            game.Do("press Escape").Do("tap PromptBoxYes");
            var session = Analytics.Events.Single(e => e.Name == "SessionData").Data;
            Assert.Equal(new object[] { 0, 1, 1 }, new[] { session["tokens0"], session["tokens1"], session["tokens2"] });
        }
    }
}
