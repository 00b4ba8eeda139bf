/*
 * Drives the boot and Start scenes through Play's commands. The tests cover the one-time language
 * prompt and how it is remembered, menu texts and logos per language, the About and Language
 * panels, the floating Rank notice, the rising background sprites, the Android messages, and the
 * two mode buttons that open the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
	[Fact]
	public void BootAsksForALanguageOnceThenGoesToTheMenu() {
		using Play p = new Play();
		// A fresh prefs file has no language yet, so the LanguagePanel shows half a second after
		// boot.
		Assert.Contains("panels: LanguagePanel", p.Run("wait 0.5").Show());
		p.Run("press Canvas/LanguagePanel/Chinese");
		Assert.Equal("chinese", PlayerPrefs.GetString("language"));
		Assert.DoesNotContain("LanguagePanel", p.Show());
		// Boot is still showing at 4 seconds and has moved on to Start by 5 seconds.
		Assert.Contains("scene: Boot", p.Run("wait 4").Show());
		string menu = p.Run("wait 1").Show();
		Assert.Contains("scene: Start", menu);
		Assert.Contains("Canvas/Tutorial/Text: 新手教程", menu);

		// Restarting the host on the same prefs file keeps the chosen language, so the panel does
		// not come back.
		p.host.Start(p.prefs);
		Assert.DoesNotContain("LanguagePanel", p.Run("wait 0.5").Show());
		Assert.Contains("scene: Start", p.Run("press Canvas/Start").Show());
	}

	[Fact]
	public void MenuFollowsTheLanguageAndOpensItsPanels() {
		using Play p = Play.Menu();
		Assert.Contains("Canvas/Endless/Text: Endless", p.Show());
		Assert.Equal("logo_en", Play.Find<Image>("Canvas/Logo").sprite.name);
		Assert.Contains("panels: AboutInfo", p.Run("press Canvas/About").Show());
		Assert.DoesNotContain("AboutInfo", p.Run("press Canvas/AboutInfo/Close").Show());

		// Switching to Chinese changes every button label and the logo sprite, and closes the
		// panel.
		p.Run("press Canvas/Language", "press Canvas/LanguagePanel/Chinese");
		string menu = p.Show();
		Assert.Contains("Canvas/Endless/Text: 无尽模式", menu);
		Assert.Contains("Canvas/About/Text: 关于", menu);
		Assert.Contains("Canvas/Rank/Text: 排行", menu);
		Assert.DoesNotContain("LanguagePanel", menu);
		Assert.Equal("ch_logo", Play.Find<Image>("Canvas/Logo").sprite.name);
	}

	[Fact]
	public void RankShowsAFloatingTextThatRisesAndGoes() {
		using Play p = Play.Menu();
		p.Run("press Canvas/Rank", "wait 0.1");
		Assert.Contains("Canvas/Floating(Clone): Not implemented", p.Show());
		float y = GameObject.Find("Canvas/Floating(Clone)").transform.localPosition.y;
		// After 0.1 seconds the text should sit at -162 + 6 * 5 = -132.
		Assert.Equal(-162 + 6 * 5, y);
		// The text is still there at 0.5 seconds and gone by 0.55 seconds.
		Assert.Contains("Floating", p.Run("wait 0.4").Show());
		Assert.DoesNotContain("Floating", p.Run("wait 0.05").Show());
	}

	[Fact]
	public void BackgroundSpritesAppearEverySecondAndRiseWhileTurning() {
		using Play p = Play.Menu();
		Transform bg = GameObject.Find("Canvas/Background").transform;
		Assert.Equal(0, bg.childCount);
		p.Run("wait 1.05");
		Assert.Equal(1, bg.childCount);
		Transform sprite = bg.GetChild(0);
		float y = sprite.position.y;
		p.Run("wait 0.95");
		Assert.Equal(2, bg.childCount);
		// In 0.95 seconds the first sprite should rise 3 units and turn to 15 degrees, checked to
		// three decimal places, while a second sprite has appeared.
		Assert.Equal(y + 3, sprite.position.y, 3);
		Assert.Equal(15, sprite.localRotation.eulerAngles.z, 3);
	}

	[Fact]
	public void AndroidMessagesSwitchToChineseAndUnlockEndless() {
		using Play p = Play.Menu();
		GameObject canvas = GameObject.Find("Canvas");
		// Clearing prefs removes the English choice made by Menu, so the Chinese label can only
		// come from the message.
		PlayerPrefs.DeleteAll();
		canvas.SendMessage("FromAndroid", "get_language zh");
		Assert.Contains("Canvas/Tutorial/Text: 新手教程", p.Show());

		// The Lock is shown first, so its absence afterwards is caused by unlock_endless.
		GameObject.Find("Canvas/Endless").transform.FindChild("Lock").gameObject.SetActive(true);
		canvas.SendMessage("FromAndroid", "unlock_endless");
		Assert.Equal("1", PlayerPrefs.GetString("unlock_endless"));
		Assert.DoesNotContain("Lock", p.Show());
	}

	/// <summary>
	/// Runs once for each mode button.
	/// </summary>
	[Theory]
	[InlineData("Tutorial", Setting.Mode.TUTORIAL)]
	[InlineData("Endless", Setting.Mode.ENDLESS)]
	public void ModeButtonsOpenTheGameWithBoardHudAndFirstPiece(string button, Setting.Mode mode) {
		using Play p = Play.Menu();
		string game = p.Run("press Canvas/" + button).Show();
		Assert.Equal(mode, Setting.mode);
		Assert.Contains("scene: Game", game);
		Assert.Contains("Canvas/Score/Value: 0", game);
		Assert.Contains("Canvas/Wave: Wave: 0", game);
		Assert.Contains("Canvas/Life: Life: 20", game);
		Assert.Contains("Canvas/NextTime/Count: Next wave: 30", game);
		Assert.Contains("Canvas/Message: Welcome! Place towers to stop the enemies", game);
		Assert.Contains("Canvas/LeftPanel/Shadow/Text:", game);
		// On the board, row 0 begins with the S cell and row 9 ends with the E cell.
		Assert.StartsWith("S  .", p.Row(0));
		Assert.EndsWith(".  E", p.Row(9));
		// The first piece is one of F, L, C or G at level 1.
		Assert.Matches("next: [FLCG]1", game);
	}
}
