using UnityEngine;

/// <summary>
/// all System Machine
/// </summary>
public enum ESM {
	
	None = 0,
	Main,
	Game,
	GameResult,
	GameOver,
	Setting,
	Help,
	ProShop,
}
