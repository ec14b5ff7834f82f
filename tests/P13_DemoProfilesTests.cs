/*
 * Checks how demo profile commits order: CompareTo puts the higher saved version first and, within
 * one version, the higher score; equal states compare as zero.
 */
using System.Collections.Generic;
using System.Linq;
using TellaRel.Demo;
using Xunit;

namespace Tests
{
    public class P13_DemoProfilesTests
    {
        [Fact]
        public void P13_DemoProfiles_TheNewerSavedVersionComesFirst_ThenTheHigherProgression()
        {
            var old = new DemoProfileStateManager.Commit(new DemoGame.State(score: 90, version: 1));
            var newer = new DemoProfileStateManager.Commit(new DemoGame.State(score: 10, version: 2));
            var newerFurther = new DemoProfileStateManager.Commit(new DemoGame.State(score: 30, version: 2));

            // Sorting goes through a comparer wrapping CompareTo, so version 2 score 30 comes
            // first, then version 2 score 10, and version 1 last despite its score of 90.
            var sorted = new[] { old, newer, newerFurther }.OrderBy(c => c, Comparer<DemoProfileStateManager.Commit>.Create((a, b) => a.CompareTo(b))).ToList();
            Assert.Equal(new[] { newerFurther, newer, old }, sorted);
            Assert.Equal(0, newer.CompareTo(new DemoProfileStateManager.Commit(new DemoGame.State(10, 2))));
        }
    }
}
