/*
 * Checks, through the running scene, that a question's voxel model becomes particles in
 * ParticleVOX's main and clue systems, and that token purchases change the saved token count only
 * when the store pays. TestKit.Start must run first, because the singleton and object lookups that
 * follow read the scene it starts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// The game's own classes that the first commit lacked.
    public class BuildTests
    {
        [Fact]
        public void ModelLoadsIntoParticleVoxWithCentreColoursAndProp()
        {
            new TestKit().Start();
            QuestionData q = Singleton<QuestionManager>.Instance.GetQuestionData("102");
            ParticleVOX vox = Object.FindObjectOfType<ParticleVOX>();
            vox.LoadVoxels(q);

            ParticleSystem.Particle[] main = new ParticleSystem.Particle[vox.mainSystem.particleCount];
            vox.mainSystem.GetParticles(main);
            // 944 voxels less the green marker; positions are relative to the marker at (7,3,12), Y-up.
            Assert.Equal(943, main.Length);
            // The marker's (7,3,12) comes out as (7,12,3), because the Y and Z components are
            // swapped on loading.
            Assert.Equal(new Vector3(7, 12, 3), vox.vCentrePos);
            // No particle may be pure green, so the marker voxel is not among the main system's
            // particles.
            Assert.DoesNotContain(main, p => p.startColor.g > 0.99f && p.startColor.r < 0.01f && p.startColor.b < 0.01f);
            Assert.True(main.Select(p => p.startColor).Distinct().Count() > 3);
            ParticleSystem.Particle[] prop = new ParticleSystem.Particle[vox.clueSystem.particleCount];
            vox.clueSystem.GetParticles(prop);
            // The prop has 84 particles. Its view point is worked out like this: the magenta
            // (12,0,11) minus the prop's green (7,3,0) gives (5,-3,11). Swapping Y and Z gives
            // (5,11,-3), and the main model's centre is then added.
            Assert.Equal(84, prop.Length);
            // The magenta marker at (12,0,11) of the prop, whose green marker is at (7,3,0).
            Assert.Equal(new Vector3(5, 11, -3) + vox.vCentrePos, vox.vViewClueFrom);

            vox.ShowParticleSystems(false);
            Assert.False(vox.clueSystem.gameObject.activeSelf);
            vox.ShowParticleSystems(true);
            Assert.True(vox.clueSystem.gameObject.activeSelf);

            // Loading question 101 afterwards must clear the prop: the view point goes back to
            // zero and the clue system is emptied.
            vox.LoadVoxels(Singleton<QuestionManager>.Instance.GetQuestionData("101"));
            Assert.Equal(Vector3.zero, vox.vViewClueFrom);
            Assert.Equal(0, vox.clueSystem.particleCount);
        }

        [Fact]
        public void CancelledPurchaseAddsNoTokensAndPaidOneDoes()
        {
            TestKit game = new TestKit().Start();
            ClueManager clues = Singleton<ClueManager>.Instance;
            int before = clues.GetSaveTokenCount();
            game.Do("tap ButtonGetTokens");
            Assert.Equal("$2.99", TestKit.Text("TokenCost1"));
            // The store is not set to pay, so buying pack 1 ends without a purchase and the count
            // is unchanged.
            game.Do("tap ButtonBuyTokens1");
            Assert.Equal(before, clues.GetSaveTokenCount());

            Soomla.SoomlaStore.PayForPurchases = true;
            game.Do("tap ButtonBuyTokens2");
            // Once purchases are paid, pack 2 adds 125 tokens.
            Assert.Equal(before + 125, clues.GetSaveTokenCount());
        }
    }
}
