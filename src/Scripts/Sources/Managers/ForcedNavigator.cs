using UnityEngine;

// In the Menu scene: on entering the menu opens the screen the server asked for (the last battle's results).
public class ForcedNavigator : MonoBehaviour
{
	public enum ForcedScreens { None, MenuBattleResults }

	public static ForcedScreens showscreen = ForcedScreens.None;

	void Start()
	{
		if (showscreen == ForcedScreens.MenuBattleResults)
		{
			showscreen = ForcedScreens.None;
			MenuNavigateRequest.ShowMenu("BattleResultsMenu");
		}
	}
}
