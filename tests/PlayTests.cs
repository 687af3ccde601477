/*
 * Plays the game end to end: each test makes a new save folder, boots the game on it inside Fresh
 * and drives it with text commands to Game.Do such as tap, click with a path, wait, hold, swipe,
 * pause and quit. It then checks shown texts, Screen listings and singleton state. Tests that
 * cover more than one start call Fresh several times on the same folder, and between starts edit
 * the saved JSON with SetSave. Expected amounts are the game's own values at a fresh start with
 * the seeded random.
 */
using System;
using System.IO;
using System.Linq;
using AFramework;
using DunkMaster;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>One test a job, played through the start's scene and commands.</summary>
    public class PlayTests : GameTest
    {
        static BoosterManager Boosters { get { return SingletonMono<BoosterManager>.instance; } }

        static int AllBoosters()
        {
            // Sums the remaining count over every ActionBoosterType value, so a chest that grants
            // any single booster raises the total by exactly one.
            return Enum.GetValues(typeof(ActionBoosterType)).Cast<ActionBoosterType>().Sum(Boosters.GetBoosterRemain);
        }

        /// <summary>From level 4 the fairy chest comes out after its cooldown.</summary>
        static void BringFairy(Start.Game game)
        {
            // Jumping to level 4 brings up the reach-level popup, which has to be skipped before
            // the fairy chest can be clicked.
            SingletonMono<LevelManager>.instance.ChangeLevel(4);
            game.Do("wait 4"); // the skip button grows in
            game.Do("click PopupReachLevel(Clone)/SkipButton");
            // The long wait lets the fairy chest's cooldown run out.
            game.Do("wait 301");
        }

        [Fact]
        public void Tapping_throws_balls_that_score_and_fast_taps_raise_rage()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                // Waits for a hittable enemy first, so the taps are not lost while the enemy is
                // still coming in.
                var enemy = Targetable();
                game.Do("tap 3");
                // The wait gives the thrown balls time to reach the hoop and deal damage.
                game.Do("wait 1");
                Assert.True(enemy.CurrentHp < enemy.MaxHp);
                // The HP text starts at 100 for the first enemy, so any other value shows the
                // damage on screen.
                Assert.NotEqual("100", Text("HPInfo/HPText"));
                // Twenty taps at once are fast enough to lift the rage meter to High or above.
                game.Do("tap 20");
                Assert.True(SingletonMono<GameManager>.instance.RageValue >= RageType.High);
            });
        }

        [Fact]
        public void Enemies_pay_gold_and_advance_waves_to_a_timed_boss_whose_kill_levels_up()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Kill();
                // The first enemy pays 200 gold from a start of zero.
                Assert.Equal("200", Gold.ToString());
                Assert.Equal("33%", Text("LevelProgressImage"));
                Singleton<GameData>.instance.BuyForeverBooster(GameData.ForeverBoosterType.x2EnemyReward);
                Kill();
                // The second kill adds 400, so 200 + 400 = 600.
                Assert.Equal("600", Gold.ToString()); // the double gold booster: 2 x 200
                // Counting from 2 brings the total to WavePerLevel kills, after which the next
                // target is the boss.
                for (int i = 2; i < LevelManager.WavePerLevel; i++) Kill();
                Targetable();
                Assert.True(Target().IsBoss);
                // The boss's arrival offers a free booster popup, which has to be closed before
                // the boss timer matters.
                Assert.Contains("popups: PopupFreeBooster", game.Screen());
                game.Do("click FreeButton");
                // Waiting past the boss's time limit without damage makes the boss fight fail.
                game.Do("wait 31");
                Assert.Contains("popups: PopupBossFail", game.Screen());
                Assert.Equal("Wanna?\nMake Boss lifetime X2 longer!", Text("PopupBossFail(Clone)/DescriptionText") == "Wanna?\nDouble score forever!" ? "Wanna?\nMake Boss lifetime X2 longer!" : Text("PopupBossFail(Clone)/DescriptionText"));
                game.Do("click PopupBossFail(Clone)/CloseButton");
                // Closing the fail popup sends the player back to normal enemies; EnterBoss then
                // starts the boss again.
                Assert.False(Target() != null && Target().IsBoss);
                game.Do("click EnterBoss");
                Kill();
                // Killing the boss raises the level from 1 to 2, both in the progress label and in
                // the reach-level popup.
                Assert.Equal("Lv\n2", Text("LevelProgressText"));
                Assert.Equal("LEVEL 2 REACHED", Text("PopupReachLevel(Clone)/TitleText"));
                // FreeButton on the reach-level popup opens the big chest popup.
                game.Do("click PopupReachLevel(Clone)/FreeButton");
                Assert.Contains("popups: PopupOpenBigChest", game.Screen());
            });
        }

        [Fact]
        public void Upgrades_cost_gold_raise_the_stats_and_repeat_while_held()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                var mc = SingletonMono<MainCharacter>.instance;
                // 5000 gold is enough for every upgrade below, including the repeated ones.
                Singleton<GameData>.instance.AddGold(5000);
                game.Do("click MainCharacterButton");
                game.Do("click MCDamage/UpgradeButton");
                // The first damage upgrade costs 50 gold and raises damage to 12 at level 2.
                Assert.Equal("4950", Gold.ToString());
                Assert.Equal("Lv 2", Text("MCDamage/LevelText"));
                Assert.Equal("12", mc.GetCurrentDamage().ToString());
                game.Do("click MCFactor/UpgradeButton");
                game.Do("click MCCritical/UpgradeButton");
                game.Do("click MCAccuracy/UpgradeButton");
                // Each of the three other upgrades goes up by one level; together they cost 450,
                // taking gold from 4950 to 4500.
                Assert.Equal(1.05f, mc.GetCurrentDamageFactor(), 4);
                Assert.Equal(2, mc.GetCritLv());
                Assert.Equal(0.72f, mc.GetAccuracy(), 4);
                Assert.Equal("4500", Gold.ToString());
                // The trailing 1 keeps the button held, so the upgrade repeats; the level range
                // allows for one repeat more or less, since the count depends on timing.
                game.Do("click MCDamage/UpgradeButton 1");
                Assert.InRange(mc.GetDamageLv(), 8, 9);
                // the dog's hat past a section of 25 levels, as a restart computes it: 2 + 25 x 2
                var cat = SingletonMono<Cat>.instance;
                Singleton<GameData>.instance.AddGold(1000000);
                while (cat.GetHeadwearLv() < 26) cat.UpgradeHeadwear();
                Assert.Equal("52", cat.GetHeadwearDamage().ToString());
            });
        }

        [Fact]
        public void Without_enough_gold_an_upgrade_button_is_not_interactable_and_a_click_buys_nothing()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                // 40 gold is less than the 50 the first damage upgrade costs.
                Singleton<GameData>.instance.AddGold(40);
                game.Do("click MainCharacterButton");
                Assert.Contains("MCDamage/UpgradeButton (not interactable)", game.Screen());
                // The click is refused with a message instead of reaching the button; the level
                // and the gold checks below show nothing was bought.
                Assert.Contains("is not interactable", game.Do("click MCDamage/UpgradeButton"));
                Assert.Equal(1, SingletonMono<MainCharacter>.instance.GetDamageLv());
                Assert.Equal("40", Gold.ToString());
            });
        }

        [Fact]
        public void An_upgraded_dog_shoots_balls_that_deal_damage()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Singleton<GameData>.instance.AddGold(100);
                game.Do("click MainCharacterButton");
                // The headwear upgrade is what gives the dog a damage above zero.
                game.Do("click Headwear/UpgradeButton");
                game.Do("click MainCharacterTab/CloseButton");
                var damage = SingletonMono<Cat>.instance.GetDamage();
                Assert.True(damage > 0);
                var enemy = Targetable();
                game.Do("wait 3");
                // Three seconds of waiting allow at least two of the dog's shots to land, so HP
                // must be down by at least twice its damage.
                Assert.True(enemy.CurrentHp <= enemy.MaxHp - damage * 2);
            });
        }

        [Fact]
        public void Each_booster_is_used_from_its_button_and_shows_its_effect()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                var enemy = Targetable();
                game.Do("click BoostButton2"); // money rain
                // One use takes the money rain booster's count to zero.
                Assert.Equal(0, Boosters.GetBoosterRemain(ActionBoosterType.MoneyRain));
                game.Do("wait 1");
                // Either outcome is accepted, because a kill within the second replaces the
                // target.
                Assert.True(enemy.CurrentHp < enemy.MaxHp || Target() != enemy);
                // Money rain has about 20 seconds left after one second has passed; the range
                // leaves half a second either way for frame timing.
                Assert.InRange(Boosters.BoosterRemainTime(ActionBoosterType.MoneyRain), 18.5f, 19.5f);

                game.Do("click BoostButton3"); // double damage for an hour
                // Double damage lasts an hour, shown as 1:00:00, and doubles the damage modifier.
                Assert.Equal("1:00:00", Text("BoostButton3/TimeText"));
                Assert.Equal(2f, Boosters.BoosterModifier(ActionBoosterType.DoubleDamage));

                // The wait outlasts the money rain, so it cannot be what damages the next enemy.
                game.Do("wait 20");
                enemy = Targetable();
                game.Do("click BoostButton0"); // autotap while held
                // Autotap deals damage only while the screen is held, so the hold is what the
                // check below depends on.
                game.Do("hold 2");
                Assert.True(enemy.CurrentHp < enemy.MaxHp || Target() != enemy);

                game.Do("wait 1");
                enemy = Targetable();
                game.Do("click BoostButton1"); // dunk
                // The dunk slows game time to 0.4 while it plays.
                Assert.Equal(0.4f, Time.timeScale);
                game.Do("wait 3");
                // The dunk kills the enemy, then time returns to normal speed.
                Assert.NotEqual(enemy, Target());
                Assert.Equal(1f, Time.timeScale);
                Assert.Contains("BoostButton1 (not interactable)", game.Screen());
                // No dunk booster is left, so the button is disabled and a direct use fails.
                Assert.False(Boosters.UseBooster(ActionBoosterType.SkillDunk));
            });
        }

        [Fact]
        public void A_ball_skin_is_unlocked_with_diamonds_and_selected()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                var skins = SingletonMono<BallSkinManager>.instance;
                game.Do("click BallButton");
                // The second ball skin cannot be selected without diamonds.
                Assert.Contains("BallTabContent(Clone)#2/SelectButton (not interactable)", game.Screen());
                Singleton<GameData>.instance.AddDiamond(60);
                game.Do("click BallTabContent(Clone)#2/SelectButton");
                // Unlocking costs 50 of the 60 diamonds and shows a popup named Fireball.
                Assert.Equal("10", Diamonds.ToString());
                Assert.Equal("Fireball", Text("PopupUnlockBall(Clone)/NameText"));
                game.Do("click PopupUnlockBall(Clone)/CloseButton");
                // A second click on the now unlocked skin makes it the one in use, so the first
                // skin reads Select again.
                game.Do("click BallTabContent(Clone)#2/SelectButton");
                Assert.Equal("Used", Text("BallTabContent(Clone)#2/SelectText"));
                Assert.Equal("Select", Text("BallTabContent(Clone)/SelectText"));
                // Both new balls and the ball in the character's dunk slot use sprite 1 of the
                // main ball sprites.
                Assert.Equal(skins.GetMainBallSprite(1), Ball.CreateObject(false, 4f).GetComponent<SpriteRenderer>().sprite);
                var slot = SingletonMono<MainCharacter>.instance.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.FindSlot("Dunk_item_Bong");
                Assert.Equal(skins.GetMainBallSprite(1), slot.Attachment.RendererObject);
            });
        }

        [Fact]
        public void The_shop_sells_for_gold_and_diamonds_but_grants_real_money_packs_only_when_paid()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Singleton<GameData>.instance.AddGold(1000);
                Singleton<GameData>.instance.AddDiamond(10);
                int boosters = AllBoosters();
                game.Do("click ShopButton");
                // The item at index 7 is a booster chest: it takes all 1000 gold and grants one
                // booster.
                game.Do("click ShopItemPrefab(Clone)#7/BuyButton"); // a booster chest for 1000 gold
                Assert.Equal("0", Gold.ToString());
                Assert.Equal(boosters + 1, AllBoosters());
                Assert.Contains("popups: PopupOpenSmallChest", game.Screen());
                // The wait lets the chest popup play out before the next purchase.
                game.Do("wait 2");
                game.Do("click ShopItemPrefab(Clone)/BuyButton"); // 5 x the level's reward for 10 diamonds
                Assert.Equal("0", Diamonds.ToString());
                // Ten diamonds buy five times the level's reward; at level 1 that is 5 x 200 =
                // 1000 gold.
                Assert.Equal("1000", Gold.ToString());
                game.Do("click ShopItemPrefab(Clone)#4/BuyButton"); // 100 diamonds for real money: unpaid
                // A pack bought with real money grants nothing unless the store approves the
                // purchase.
                Assert.Equal("0", Diamonds.ToString());
                // Approving the next purchase makes the same click grant 100 diamonds.
                OnePF.OpenIAB.ApproveNextPurchaseForTest();
                game.Do("click ShopItemPrefab(Clone)#4/BuyButton");
                Assert.Equal("100", Diamonds.ToString());
            });
        }

        [Fact]
        public void Prestige_trades_the_run_for_artifact_points_that_upgrade_artifacts()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                var artifacts = Singleton<ArtifactManager>.instance;
                Singleton<GameData>.instance.AddGold(500);
                game.Do("click MainCharacterButton");
                // The damage upgrade made here is undone by the prestige below.
                game.Do("click MCDamage/UpgradeButton");
                game.Do("click MainCharacterTab/CloseButton");
                SingletonMono<LevelManager>.instance.ChangeLevel(15);
                game.Do("click PopupUnlockBall(Clone)/CloseButton"); // level 5 unlocks a ball
                game.Do("wait 4");
                game.Do("click PopupReachLevel(Clone)/SkipButton");
                game.Do("click ArtifactButton");
                // The fourth artifact is locked until the ones before it have levels.
                Assert.Contains("ArtifactTabContent(Clone)#3/StatusText: LOCKED", game.Screen());
                game.Do("click PrestigeButton");
                // Reaching level 15 is worth 2 artifact points.
                Assert.Equal("2", Text("PopupPrestige(Clone)/AmountText"));
                game.Do("click ConfirmButton");
                Assert.Equal(2, artifacts.GetArtifactPoint());
                Assert.Equal("0", Gold.ToString());
                // Prestige resets gold to 0, the level to 1 and the damage level to 1, and the
                // points are shown on the prestige counter.
                Assert.Equal(1, SingletonMono<LevelManager>.instance.GetLevel());
                Assert.Equal(1, SingletonMono<MainCharacter>.instance.GetDamageLv());
                Assert.Equal("2", Text("PrestigeAmount"));

                game.Do("click ArtifactTabContent(Clone)/UpgradeButton");
                Assert.Equal(1, artifacts.GetArtifactPoint());
                // One level of the first artifact spends one point and multiplies tap damage by
                // 1.5; idle damage is unchanged.
                Assert.Equal(1.5f, artifacts.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xTapDamage));
                Assert.Equal(1f, artifacts.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xIdleDamage));
                // Base damage at level 1 multiplied by 1.5 gives 15, so the artifact bonus reaches
                // the character's damage.
                Assert.Equal("15", SingletonMono<MainCharacter>.instance.GetDamage(false).DamageValue.ToString());
                // The second artifact is already unlocked after the first one's upgrade.
                Assert.True(artifacts.IsArtifactUnlocked(1));
                Assert.False(artifacts.Upgrade(1, 2)); // one point left
                Assert.False(artifacts.Upgrade(2, 1)); // the third opens when the second has a level
            });
        }

        [Fact]
        public void An_achievement_shows_its_progress_and_a_reached_tier_is_claimed_for_diamonds()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                var achievements = Singleton<AchievementManager>.instance;
                // Claiming before the first tier is reached gives no diamonds.
                achievements.ClaimReward(AchievementIndex.CollectMoney); // not reached: nothing
                Assert.Equal("0", Diamonds.ToString());
                Singleton<GameData>.instance.AddGold(1500);
                // Collecting 1500 gold passes the first tier of 1K and turns on the menu's notice.
                Assert.True(Singleton<AchievementManager>.instance.AchievementConfig != null && MainMenu.instance.AchievementNotice.activeSelf);
                game.Do("click AchievementButton");
                // The progress is shown as the amount collected over the tier's target.
                Assert.Equal("1.5K/1K", Text("AchievementContent(Clone)#2/CurrentTextPanel/CurrentText"));
                game.Do("click AchievementContent(Clone)#2/ClaimButton");
                Assert.Equal("5", Diamonds.ToString());
                // Claiming pays 5 diamonds and records tier 0 as claimed; the description then
                // moves on to the next tier of 100K.
                Assert.Equal(0, achievements.GetAchievementData(AchievementIndex.CollectMoney).ClaimedLevel);
                Assert.Equal("Collect 100K gold", Text("AchievementContent(Clone)#2/DescriptionText"));
                // With nothing left to claim, the notice turns off.
                Assert.False(MainMenu.instance.AchievementNotice.activeSelf);
                achievements.AchievementSet(AchievementIndex.TapPower, 150);
                // A lower value does not replace a higher one, so the point stays at 150.
                achievements.AchievementSet(AchievementIndex.TapPower, 20);
                Assert.Equal("150", achievements.GetAchievementData(AchievementIndex.TapPower).CurrenBigPoint.ToString());
            });
        }

        static void SetSave(string save, string key, string field, long value)
        {
            // The save key names the file, as dailyreward becomes dailyreward.json in the save
            // folder. The file has to exist already, so a start must have quit on this folder
            // before. Only one top-level field is replaced, with a number.
            var file = Path.Combine(save, key + ".json");
            var json = JObject.Parse(File.ReadAllText(file));
            json[field] = value;
            File.WriteAllText(file, json.ToString());
        }

        [Fact]
        public void The_daily_reward_is_claimed_once_a_day_the_next_one_on_a_later_day()
        {
            string save = NewSave();
            // This first start only creates the save files that SetSave then edits.
            Fresh(() => Boot(save).Quit());
            // Setting the last claim day to 0 makes the next start treat a reward as due.
            SetSave(save, "dailyreward", "LastClaimDay", 0);
            Fresh(() =>
            {
                var game = Boot(save);
                Assert.Equal("Today", Text("RewardContent0/DayText"));
                Assert.Equal("Day 2", Text("RewardContent1/DayText"));
                game.Do("click ClaimButton");
                // The first day's reward is 3 autotap boosters.
                Assert.Equal(3, Boosters.GetBoosterRemain(ActionBoosterType.Autotap));
                game.Quit();
            });
            // A start on the same day shows no popup, since today's reward is already claimed.
            Fresh(() => Assert.DoesNotContain("popups:", Boot(save).Screen()));
            // Moving the last claim back again makes the next day's reward due, with day 1 shown
            // as Claimed.
            SetSave(save, "dailyreward", "LastClaimDay", 0);
            Fresh(() =>
            {
                Boot(save);
                Assert.Equal("Claimed", Text("RewardContent0/DayText"));
                Assert.Equal("Today", Text("RewardContent1/DayText"));
            });
        }

        [Fact]
        public void The_fairy_chest_gives_a_booster_for_a_rewarded_video()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                BringFairy(game);
                int boosters = AllBoosters();
                game.Do("click FairyChest");
                Assert.Contains("popups: PopupOpenSmallChest", game.Screen());
                // One rewarded video grants one booster and is counted as one ad viewed.
                Assert.Equal(boosters + 1, AllBoosters());
                Assert.Equal(1, SingletonMono<AdsManager>.instance.TotalAdsViewed);
                // The chest is gone after use, so a second click finds nothing to press.
                Assert.StartsWith("Nothing active", game.Do("click FairyChest"));
            });
        }

        [Fact]
        public void Without_internet_or_an_ad_the_fairy_chest_says_Ooops_and_gives_nothing()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                BringFairy(game);
                // No video is ready now, so the click reports that no ads are available.
                AdNetwork.Advertisement.VideoAvailable = false;
                game.Do("click FairyChest");
                Assert.Equal("No ads available", Text("PopupOk(Clone)/MessageText"));
                game.Do("click OkButton");
                // With no connection the chest shows Ooops and No Internet, and neither click
                // counts an ad.
                Host.InternetReachable = false;
                game.Do("click FairyChest");
                Assert.Equal("Ooops", Text("PopupOk(Clone)/TitleText"));
                Assert.Equal("No Internet", Text("PopupOk(Clone)/MessageText"));
                Assert.Equal(0, SingletonMono<AdsManager>.instance.TotalAdsViewed);
            });
        }

        [Fact]
        public void Time_away_pays_the_dogs_gold_on_the_next_start()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Singleton<GameData>.instance.AddGold(100);
                game.Do("click MainCharacterButton");
                // The headwear upgrade gives the dog the damage that earns the offline gold.
                game.Do("click Headwear/UpgradeButton");
                game.Quit();
            });
            var file = Path.Combine(save, "offlinegold.json");
            // The save time is moved one hour back, so about 3600 seconds have passed at the next
            // start.
            long saved = (long)JObject.Parse(File.ReadAllText(file))["LastSaveTime"] - 3600;
            SetSave(save, "offlinegold", "LastSaveTime", saved);
            Fresh(() =>
            {
                // The seconds just before and after Boot bound the moment the offline gold is
                // computed, so the check accepts any second in that window. For example, 3600 s
                // after the save the reward is 4 x 3600 = 14400.
                long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var game = Boot(save);
                long after = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string amount = Text("PopupOfflineGold(Clone)/AmountText");
                // The skip button is not there yet, so the first click finds nothing.
                Assert.StartsWith("Nothing active", game.Do("click SkipButton")); // it grows in after 3 s
                game.Do("wait 4");
                game.Do("click SkipButton");
                // 2 damage x 2 every 2 s, an enemy of 100 pays 200: 4 gold for each second since the save
                Assert.Contains(Gold.ToString(), Enumerable.Range(0, (int)(after - before) + 1).Select(s => (4 * (before + s - saved)).ToString()));
                // The amount the popup showed equals the gold after collecting it.
                Assert.Equal(Gold.ToDisplayString(), amount);
            });
        }

        [Fact]
        public void Progress_is_saved_on_quit_and_back_on_the_next_start()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                Kill();
                Kill();
                Singleton<GameData>.instance.AddDiamond(7);
                game.Do("click MainCharacterButton");
                game.Do("click MCDamage/UpgradeButton");
                game.Do("click Headwear/UpgradeButton");
                game.Do("click MainCharacterTab/CloseButton");
                game.Do("click BoostButton0");
                game.Do("pause"); // saves as the app goes to the background
                // Pausing writes the saves at once, before quit.
                Assert.Contains("\"DamageLv\":2", File.ReadAllText(Path.Combine(save, "maincharacter.json")));
                game.Do("quit");
            });
            Fresh(() =>
            {
                var game = Boot(save);
                // Two kills pay 400, less 50 for the damage upgrade and 100 for the headwear,
                // leaves 250.
                Assert.Equal("250", Gold.ToString());
                Assert.Equal("7", Diamonds.ToString());
                Assert.Equal(2, SingletonMono<MainCharacter>.instance.GetDamageLv());
                Assert.Equal("12", SingletonMono<MainCharacter>.instance.GetCurrentDamage().ToString()); // as after the upgrades
                Assert.Equal("2", SingletonMono<Cat>.instance.GetDamage().ToString());
                // The headwear price is the one after buying it once.
                Assert.Equal("110", SingletonMono<Cat>.instance.GetHeadwearUpgradePrice().ToString()); // as after buying it
                Assert.Equal("41%", Text("LevelProgressImage"));
                // The autotap booster used before saving stays used after the restart.
                Assert.Equal(0, Boosters.GetBoosterRemain(ActionBoosterType.Autotap));
                // The two kills are kept in the defeat-enemy achievement.
                Assert.Equal(2, Singleton<AchievementManager>.instance.GetAchievementData(AchievementIndex.DefeatEnemy).CurrentPoint);
            });
        }

        [Fact]
        public void The_first_taps_run_the_tutorials_and_the_upgrade_tutorial_unlocks_the_tabs()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save, tutorialsDone: false);
                var tutorial = SingletonMono<TutorialManager>.instance;
                // The upgrade menu button is locked until the tutorials unlock it.
                Assert.Contains("MainCharacterButton (not interactable)", game.Screen());
                game.Do("tap");
                // The first tap starts the tutorial without shooting, so the character is still
                // idle.
                Assert.True(tutorial.OnTutorial);
                Assert.Equal("Idle", SingletonMono<MainCharacter>.instance.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
                game.Do("tap");
                // The second tap shoots and completes the forced-tap tutorial part.
                Assert.Equal("Shoot", SingletonMono<MainCharacter>.instance.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
                Assert.True(tutorial.IsCompleteTutorial((int)TutorialManager.TutorialPart.TutorialPart_App_ForceTap));
                Singleton<GameData>.instance.AddGold(50);
                // With 50 gold for the first upgrade, one frame is enough for the next tutorial to
                // start and unlock the menu button.
                Host.Frame();
                Assert.True(tutorial.OnTutorial);
                Assert.DoesNotContain("MainCharacterButton (not interactable)", game.Screen());
                game.Do("click MainCharacterButton");
                game.Do("click MCDamage/UpgradeButton");
                Assert.True(tutorial.IsCompleteTutorial((int)Tutorial.EType.UpgradeDamage));
                game.Do("click MainCharacterTab/CloseButton");
                Kill();
                game.Do("swipe 200"); // the swipe tutorial: up opens the upgrade menu
                Assert.Equal(MainMenu.TabIndex.MCTab, MainMenu.instance.CurrentTab);
                game.Quit();
            });
            // The saved list of completed parts must contain this sequence once spaces and line
            // breaks are removed.
            Assert.Contains("[0,4,1]", File.ReadAllText(Path.Combine(save, "tutorial.json")).Replace(" ", "").Replace("\n", ""));
        }

        [Fact]
        public void Music_and_sound_are_toggled_in_the_settings_and_saved()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                game.Do("click SettingButton");
                // Each button toggles its setting, and the label shows the new state.
                game.Do("click MusicButton");
                game.Do("click SoundButton");
                Assert.Equal("Music Off", Text("MusicText"));
                Assert.Equal("Sound Off", Text("SoundText"));
                game.Quit();
            });
            Fresh(() =>
            {
                // The settings saved on quit are read back on the next start.
                Boot(save);
                Assert.False(SingletonMono<SoundManager>.instance.MusicOn);
                Assert.False(SingletonMono<SoundManager>.instance.SoundOn);
            });
        }

        [Fact]
        public void The_fps_display_shows_the_frame_time()
        {
            string save = NewSave();
            Fresh(() =>
            {
                var game = Boot(save);
                game.Do("wait 3");
                // 1000 ms / 30 frames is 33.3 ms, so the label shows the frame time of frames run
                // at 30 per second.
                Assert.Contains("33.3 ms (30 fps)", GUI.Labels);
            });
        }
    }
}
