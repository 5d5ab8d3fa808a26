using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
	public class RemoveAdTests
	{
		[Fact]
		public void UnpaidPurchaseFailsAndTheAdsStay()
		{
			int sent = NetSender.Instance.sent_.Count;
			// UP and SELECT on the title reach the ad-removal entry; the wait 3 after YES covers
			// the order and the stub's unpaid answer.
			string output = Play.Run("key UP\nkey SELECT\nwait 2\nanswer YES\nwait 3\nanswer NO\nwait 2\nscreen");
			Assert.Contains("[dialog] 付费去广告: 只需6.00元", output);
			Assert.Contains("[dialog] 购买失败", output);
			Assert.Contains("order offline_ad_off_case0", NetSender.Instance.sent_.Skip(sent));
			Assert.Equal(0, GameDefines.PAYSTATE);
			Assert.True(GameDefines.ADMOB_ENABLE);
			Assert.Contains("去广告", Play.LastScreen(output));
		}

		[Fact]
		public void MainMenuEntryRunsTheSamePurchase()
		{
			// The 通信中 screen is printed while the order is in progress; after the failure, it is
			// gone and the menu soft key is back.
			string output = Play.Run(SaveTests.NEW_GAME + "key SOFT2\nkey UP\nkey SELECT\nwait 1\nscreen\nwait 1\nanswer YES\nwait 3\nanswer NO\nwait 2\nscreen");
			string[] screens = output.Split("--- screen").Skip(1).ToArray();
			Assert.Contains("通信中", screens[0]);
			Assert.Contains("[dialog] 付费去广告", output);
			Assert.Contains("[dialog] 购买失败", output);
			Assert.DoesNotContain("通信中", screens[1]);
			Assert.Contains("[soft]  | メニュー", screens[1]);
			Assert.True(GameDefines.ADMOB_ENABLE);
		}

		[Fact]
		public void NoAtTheFirstDialogCancelsAtOnce()
		{
			int sent = NetSender.Instance.sent_.Count;
			string output = Play.Run("key UP\nkey SELECT\nwait 1\nanswer NO\nwait 1\nscreen");
			Assert.Contains("[dialog] 付费去广告", output);
			Assert.DoesNotContain("购买失败", output);
			// A NO at the price dialog sends no order, so sent_ keeps its count.
			Assert.Equal(sent, NetSender.Instance.sent_.Count);
			Assert.Equal(0, GameDefines.PAYSTATE);
			Assert.Contains("スタート", Play.LastScreen(output));
		}

		[Fact]
		public void APaidOrderRemovesTheAdsForGood()
		{
			string save = Play.NewSaveDir();
			StringWriter output = new StringWriter();
			host.Host game = Play.Host("", output, save);
			game.Start();
			game.Command("answer YES");
			game.Command("key UP");
			game.Command("key SELECT");
			while (GameDefines.PAYSTATE != 3) game.Command("wait 1");
			string orderId;
			Assert.True(Globals.Instance.MCYReceiver.IfGetOrderFinish("offline_ad_off_case0", out orderId));
			Globals.Instance.MCYReceiver.MarkPaid(orderId);
			game.Command("wait 4");
			game.Command("screen");
			Assert.Contains("[dialog] 去广告成功", output.ToString());
			Assert.False(GameDefines.ADMOB_ENABLE);
			Assert.Equal(1, main.AppData.GetInstance().sysSave_.ints[16]);
			Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("AD_OFF"));
			Assert.DoesNotContain("去广告", Play.LastScreen(output.ToString()));
			// A second play on the same save folder still lacks the entry, so the removal persists
			// across plays.
			Assert.DoesNotContain("去广告", Play.LastScreen(Play.Run("screen", save)));
		}

		[Fact]
		public void QrOverlayShowsAndAClickHidesIt()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Host("", output);
			game.Start();
			// The overlay object is taken before the click so its active flag can be read after it
			// is hidden.
			UnityEngine.GameObject image = UnityEngine.GameObject.FindAny("Image");
			Assert.True(GameDefines.canclickbutton);
			Assert.True(image.activeSelf);
			game.Command("screen");
			Assert.Contains("[image] Image", Play.LastScreen(output.ToString()));
			game.Command("click QRCode");
			game.Command("wait 1");
			game.Command("screen");
			Assert.False(image.activeSelf);
			Assert.False(main.Main.QRCode);
			Assert.DoesNotContain("[image] Image", Play.LastScreen(output.ToString()));
		}

		[Fact]
		public void QrOverlayInTheVillageResetsTheOrientationAndRedraws()
		{
			StringWriter output = new StringWriter();
			host.Host game = Play.Game(output, "");
			// Setting orientation 1 and clearing resetOffscreen_ let the test see the click
			// restore orientation 0 and request a redraw.
			bririlin.unity.ui.IApplication.GetCurrentApp().SetOrientation(1);
			main.AppData.GetInstance().frmGame_.resetOffscreen_ = false;
			game.Command("click QRCode");
			Assert.Equal(0, bririlin.unity.ui.IApplication.GetCurrentApp().GetOrientation());
			Assert.True(main.AppData.GetInstance().frmGame_.resetOffscreen_);
			Assert.False(GameDefines.canclickbutton);
		}
	}
}
