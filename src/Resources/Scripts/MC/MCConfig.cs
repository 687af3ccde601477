/*
 * Asset of base values, upgrade prices and per-level increments for damage, factor, crit and
 * accuracy; accuracy uses one flat increment plus a max level instead of an array.
 */
using DunkMaster;
using Facebook.Unity;
using UnityEngine;

[CreateAssetMenu]
public class MCConfig : ScriptableObject
{
    public int BaseDamage;
    public int BaseUpgradeDamagePrice;
    public float[] DamageIncrementPerLv;

    public float BaseFactor;
    public int BaseUpgradeFactorPrice;
    public float[] FactorIncrementPerLv;

    public float BaseCritChance;
    public int[] BaseCritDamage;
    public int BaseUpgradeCritPrice;
    
    public float BaseAccuracy;
    public int BaseUpgradeAccuracyPrice;
    public float AccuracyIncrementPerLv;
    
    public int AccuracyMaxLv;
}
