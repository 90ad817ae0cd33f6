public static class ForcedNavigator
{
	public enum ForcedScreens { None, MenuBattleResults }

	public static ForcedScreens showscreen = ForcedScreens.None;
}
