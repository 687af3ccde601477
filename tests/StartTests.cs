using AFramework;
using DunkMaster;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void The_scene_builds_and_the_game_reaches_its_first_enemy()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var screen = Boot(save, tutorialsDone: false).Screen();
                Assert.Contains("GoldAmount: 0", screen);
                Assert.Contains("DiamondAmount: 0", screen);
                Assert.Contains("HPText: 100", screen);
                Assert.Contains("LevelProgressText: Lv 1", screen);
                Assert.True(SingletonMono<BoosterManager>.instance.Inited && SingletonMono<MainCharacter>.instance.Inited);
                Assert.NotNull(Target());
                Assert.True(SingletonMono<TutorialManager>.instance.OnTutorial);
                Assert.DoesNotContain("popups:", screen); // the daily reward starts on the second day
            });
        }
    }
}
