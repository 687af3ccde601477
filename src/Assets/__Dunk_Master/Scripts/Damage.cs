/*
 * Holds one hit's damage amount and whether that hit was critical.
 */
using AFramework;
using UnityEngine;

namespace DunkMaster
{
    public class Damage
    {
        public BigInteger DamageValue;
        public bool IsCrit;
    }
}
