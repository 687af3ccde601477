/*
 * Asset holding base damage, base price and per-level damage increments for five cat equipment
 * slots, each under its own Inspector header, created from the Assets menu.
 */
using AFramework;
using DunkMaster;
using UnityEngine;

[CreateAssetMenu]
public class CatConfig : ScriptableObject
{
	[Header("Headwear")] 
	public BigInteger HeadwearDamageBase;
	public BigInteger HeadwearPriceBase;
	/// <summary>
	/// Each slot's increments are a separate array, so their lengths can differ per slot.
	/// </summary>
	public BigInteger[] HeadwearDamageIncrementPerLv;

	[Header("Face")] 
	public BigInteger FaceDamageBase;
	public BigInteger FacePriceBase;
	public BigInteger[] FaceDamageIncrementPerLv;

	[Header("Accessories")] 
	public BigInteger AccessoriesDamageBase;
	public BigInteger AccessoriesPriceBase;
	public BigInteger[] AccessoriesDamageIncrementPerLv;

	[Header("Outerwear")] 
	public BigInteger OuterwearDamageBase;
	public BigInteger OuterwearPriceBase;
	public BigInteger[] OuterwearDamageIncrementPerLv;

	[Header("Pant")] 
	public BigInteger PantDamageBase;
	public BigInteger PantPriceBase;
	public BigInteger[] PantDamageIncrementPerLv;
}
