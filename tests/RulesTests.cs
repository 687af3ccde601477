/*
 * Unit checks for the BigInteger number type and the level formula: arithmetic with float factors,
 * comparisons, growth far past 64 bits, string round trips, suffixed display text, and enemy HP,
 * boss HP and reward at set levels.
 */
using AFramework;
using DunkMaster;
using Xunit;

namespace Tests
{
    /// <summary>The number and formula rules the jobs rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void BigInteger_computes_compares_and_grows_past_64_bits()
        {
            BigInteger price = 100;
            price *= 1.1f;
            Assert.Equal("110", price.ToString());
            // 30 / 120 yields 0.25, so division keeps the fraction instead of truncating to zero.
            Assert.Equal(0.25f, ((BigInteger)30 / 120).ToFloat(), 5);
            // Three float subtractions that sum to 100 must reach zero or below, so float rounding
            // may not leave a small positive remainder.
            Assert.True((BigInteger)100 - 33.3f - 33.3f - 33.4f <= 0);
            // long.MaxValue squared is about 8.5e37, so 10^40 beating it shows the value grew past
            // what 64 bits can hold.
            Assert.True(BigInteger.Pow(10, 40) > (BigInteger)long.MaxValue * long.MaxValue);
            Assert.True((BigInteger)(-5) < 0 && (BigInteger)3 >= 3 && !((BigInteger)2 > 3));
            var huge = BigInteger.Pow(1.55f, 499);
            // 1.55^499 is about 9.5e94, so these bounds bracket it by one power of ten on each
            // side.
            Assert.True(huge > new BigInteger("1e94") && huge < new BigInteger("1e96"));
            Assert.Equal(huge.ToString(), new BigInteger(huge.ToString()).ToString());
        }

        [Fact]
        public void BigInteger_displays_amounts_with_suffixes()
        {
            Assert.Equal("12", new BigInteger("12.5").ToDisplayString(true));
            Assert.Equal("12.5", new BigInteger("12.5").ToDisplayString());
            // 1239 shows as 1.23K, not 1.24K, so the digits past two decimals are cut rather than
            // rounded.
            Assert.Equal("1.23K", ((BigInteger)1239).ToDisplayString());
            Assert.Equal("1M", ((BigInteger)1000000).ToDisplayString(true));
            Assert.Equal("2.5B", new BigInteger("2.5e9").ToDisplayString());
            Assert.Equal("1.5aa", new BigInteger("1.5e15").ToDisplayString());
            Assert.Equal("1.2K", ((BigInteger)1234).ToShortDisplayString());
        }

        [Fact]
        public void Level_formula_gives_hp_and_reward_by_level()
        {
            var level = new LevelManager.LevelConfigFormula();
            level.Level = 1;
            Assert.Equal("100", level.EnemyHP.ToString());
            Assert.Equal("800", level.BossHP.ToString());
            Assert.Equal("200", level.Reward.ToString());
            level.Level = 2;
            Assert.Equal("1860", level.EnemyHP.ToString());
            Assert.Equal("3726", level.BossHP.ToString());
            Assert.Equal("720", level.Reward.ToString());
            level.Level = 50; // 100 * 1.55^49 * 50 * 1.2
            double expected = 100 * System.Math.Pow(1.55, 49) * 50 * 1.2;
            // Level 50 is compared as a ratio to four places, so small float drift between the two
            // calculations is tolerated.
            Assert.Equal(1, (level.EnemyHP / expected).ToFloat(), 4);
        }
    }
}
