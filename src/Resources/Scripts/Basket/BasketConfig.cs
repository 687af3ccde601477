/*
 * Holds the per-level HP and reward table as an editable asset and looks up a level's entry by its
 * 1-based number. Any level beyond the table reuses the last entry's values: with ten entries,
 * level 12 gets a new LevelConfig copied from Levels[9].
 */
using AFramework;
using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu]
public class BasketConfig : ScriptableObject
{
    public List<LevelConfig> Levels;

    public LevelConfig GetLevelConfig(int lv)
    {
        if (lv > Levels.Count)
        {
            LevelConfig config = new LevelConfig();
            LevelConfig lastConfig = Levels[Levels.Count - 1];
            config.EnemyHP = lastConfig.EnemyHP;
            config.BossHP = lastConfig.BossHP;
            config.Reward = lastConfig.Reward;
            return config;
        }

        // Levels are 1-based, so level 3 reads Levels[2].
        return Levels[lv-1];
    }
}

[Serializable]
public class LevelConfig
{
    public BigInteger EnemyHP;
    public BigInteger BossHP;
    public BigInteger Reward;
}
