/*
 * Tests of core statics after a Scene reset: money totals and their change callbacks, localized
 * text meshes, the settings loaded from the shipped file, and GUI anchors following an align
 * point.
 */
using UnityEngine;
using Xunit;

public class CoreTests
{
	public CoreTests()
	{
		Scene.Reset();
	}

	[Fact]
	public void MoneyKeepsItsSumAcrossTheSplitStorageAndTellsTheChange()
	{
		// Each counter shows that its setter fired its callback exactly once.
		int dollarsTold = 0, cryTold = 0;
		Money.OnDollarsChange = () => dollarsTold++;
		Money.OnCryChange = () => cryTold++;
		Money.Dollars = 12345;
		Money.Cry = 77;
		Assert.Equal(12345, Money.Dollars);
		Assert.Equal(77, Money.Cry);
		Assert.Equal(1, dollarsTold);
		Assert.Equal(1, cryTold);

		Assert.True(Money.Pay(345, Money.MoneyTypes.Dollars));
		Assert.Equal(12000, Money.Dollars);
		// 78 crystals is more than the 77 held, so the payment is refused and the balance is left
		// alone.
		Assert.False(Money.Pay(78, Money.MoneyTypes.Crystals));
		Assert.Equal(77, Money.Cry);
		Assert.False(Money.Pay(1, Money.MoneyTypes.Experience));
		// A negative amount is stored as 0.
		Money.Dollars = -5;
		Assert.Equal(0, Money.Dollars);
		// Callbacks are static and outlive the test, so they are cleared.
		Money.OnDollarsChange = null;
		Money.OnCryChange = null;
	}

	[Fact]
	public void LocalizedTextMeshShowsTheWordInTheCurrentLanguage()
	{
		SniperArena.LoadLocalizations(new TextAsset("<localizations><word index=\"PLAY\"><en>Play</en><ru>Играть</ru></word></localizations>"));
		Localization.SetCurrentLanguage("en");
		LocalizationTextMesh label = Scene.Add<LocalizationTextMesh>("label");
		label.gameObject.AddComponent<tk2dTextMesh>();
		label.wordIndex = "PLAY";
		LocalizationTextMesh missing = Scene.Add<LocalizationTextMesh>("missing");
		missing.gameObject.AddComponent<tk2dTextMesh>();
		missing.wordIndex = "NO_SUCH_WORD";
		label.gameObject.SetActive(true);
		missing.gameObject.SetActive(true);
		EngineLoop.Step();
		Assert.Equal("Play", label.GetComponent<tk2dTextMesh>().text);
		// An index with no entry gives an empty text rather than the index itself.
		Assert.Equal(string.Empty, missing.GetComponent<tk2dTextMesh>().text);

		// Refresh re-reads every localized mesh in the new language, without waiting for a frame.
		Localization.SetCurrentLanguage("ru");
		Localization.Refresh();
		Assert.Equal("Играть", label.GetComponent<tk2dTextMesh>().text);
		Assert.False(Localization.AddTranslate("NO_SUCH_WORD", "x", "en"));
	}

	[Fact]
	public void SettingsShippedWithTheGameSetTheDesktopInput()
	{
		SniperArena.inputType = SniperArena.InputType.mobile;
		SniperArena.LoadSettings();
		Assert.Equal(SniperArena.InputType.mouse, SniperArena.inputType);
		Assert.Equal(SniperArena.Platforms.windows, SniperArena.currentPlatform);
	}

	[Fact]
	public void AnchorAlignPointFollowsTheLeftAlignPoint()
	{
		GUIAlignPoint left = Scene.Add<GUIAlignPoint>("left");
		Scene.Set(left, "align", AlignPoint.Left);
		left.transform.position = new Vector3(-300, 40, 0);
		GUIAnchorAlignPoint element = Scene.Add<GUIAnchorAlignPoint>("element");
		Scene.Set(element, "alignPoint", AlignPoint.Left);
		Scene.Set(element, "align", 2);
		Scene.Set(element, "offset", new Vector3(10, 0, 0));
		element.transform.position = new Vector3(0, 0, 5);
		left.gameObject.SetActive(true);
		element.gameObject.SetActive(true);
		EngineLoop.Run(3);
		// The x comes from the align point plus the offset, -300+10 = -290, the y follows the
		// point's 40, and the depth of 5 is kept.
		Assert.Equal(new Vector3(-290, 40, 5), element.transform.position);

		// aligned on x only: the offset's y and depth don't pile up frame after frame
		GUIAnchorAlignPoint xOnly = Scene.Add<GUIAnchorAlignPoint>("xOnly");
		Scene.Set(xOnly, "alignPoint", AlignPoint.Left);
		Scene.Set(xOnly, "align", 0);
		Scene.Set(xOnly, "offset", new Vector3(10, 20, 1));
		xOnly.transform.position = new Vector3(0, 0, 5);
		xOnly.gameObject.SetActive(true);
		EngineLoop.Run(3);
		Assert.Equal(new Vector3(-290, 0, 5), xOnly.transform.position);
	}
}
