using UnityEngine;

namespace AFramework.UI
{
	/// <summary>The base of the game's UI components.</summary>
	public class UIBehaviour : MonoBehaviour
	{
	}
}
