/*
 * Each test starts a ServerHost, goes through Caution and SceneData.LoggedIn so the Loading scene
 * creates and logs in a member, then loads Shop at 2 and checks what the scene shows and what a
 * purchase does. Dialogs are read and clicked through SceneData, which runs OnClose and OnClosed
 * directly in place of the PlayMaker graph. Money is checked twice: the count in
 * cSystem.VIPGameMgr and the text on the title bar. The starting balance of 100 comes from the
 * server process each test starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VIPNetworkAPI;
using Xunit;

// The Shop scene against the game server stand-in and the billing stand-in.
public class ShopTests : GameHost
{
	/// <summary>
	/// Rows come in hierarchy order, so index 0 is the first listed item, the rose.
	/// </summary>
	static cItemShopListItem[] ItemRows(cSceneShop shop) { return shop.GetComponentInChildren<cItemShopList>().GetComponentsInChildren<cItemShopListItem>(); }

	/// <summary>
	/// lovValue is read by reflection, so this gives the figure drawn on screen rather than the
	/// manager's count.
	/// </summary>
	static string Lov(cSceneShop shop) { return ((cLiteNumber)SceneData.Get(shop.titleBar, "lovValue")).GetComponent<Text>().text; }

	[Fact]
	public void AnItemIsBoughtWithLov()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var shop = Load<cSceneShop>("Shop", 2);
			Assert.Contains("TRANSITION", shop.GetComponent<PlayMakerFSM>().SentEvents);
			Assert.Equal("100", Lov(shop));
			var rows = ItemRows(shop);
			Assert.Equal(new[] { "バラの花", "クマのぬいぐるみ", "ネックレス" }, rows.Select(r => r.title.text));
			Assert.Equal(new[] { "30 LOV", "80 LOV", "非売品" }, rows.Select(r => r.price.text));
			// The third item is priced as not for sale, and its row's button cannot be pressed.
			Assert.False(rows[2].GetComponent<Button>().interactable);
			Assert.Equal("所持数 0", rows[0].stock.text);

			Parts.Press(rows[0].GetComponent<Button>());
			var confirm = SceneData.OpenPopups().Single();
			Assert.Equal("バラの花を購入しますか？", SceneData.Text(confirm, "m_Message"));
			SceneData.Click(confirm, "m_RightButton");
			// After the confirm closes, the result dialog arrives once the server replies; a count
			// of exactly 1 means the confirm is gone and the result is open.
			Assert.True(Until(() => SceneData.OpenPopups().Count == 1, 3000, true));
			Assert.Equal("バラの花を購入しました。", SceneData.Text(SceneData.OpenPopups().Single(), "m_Message"));
			// 100 held minus the rose's 30 gives 70.
			Assert.Equal(70, cSystem.VIPGameMgr.lovCount.totalCount);
			Assert.Equal("所持数 1", rows[0].stock.text);
			Assert.Equal("70", Lov(shop));
		}
	}

	[Fact]
	public void ShortLovTheItemCapAndANetworkErrorStopAPurchase()
	{
		using (var server = new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var shop = Load<cSceneShop>("Shop", 2);

			// 300 LOV for the necklace, with 100.
			shop.BuyItem(3);
			// Single fails if the refusal opened no dialog or more than one.
			var dialog = SceneData.OpenPopups().Single();
			Assert.Equal("LOVが足りません。", SceneData.Text(dialog, "m_Message"));
			SceneData.Click(dialog, "m_RightButton");

			// 99 roses held already.
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "itemList" }, itemList = { new ItemStock { itemId = 1, count = 99 } } });
			// SetGameData changes only the data the client holds, so the cap is met without buying
			// 99 roses.
			shop.BuyItem(1);
			dialog = SceneData.OpenPopups().Single();
			Assert.Equal("これ以上持つことができません。", SceneData.Text(dialog, "m_Message"));
			SceneData.Click(dialog, "m_RightButton");

			// The server gone: the scene offers a retry.
			server.Dispose();
			// With no automatic retries, the failed call reaches the error dialog within the 3000
			// ms wait below.
			cSystem.ConnectMgr.AutoRetryCount = 0;
			// An itemList with no stock clears the 99 roses, so the next purchase gets past the
			// cap and reaches the network.
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "itemList" } });
			shop.BuyItem(1);
			// The dialog clicked here is the purchase confirm; its right button sends the call
			// that fails.
			SceneData.Click(SceneData.OpenPopups().Single(), "m_RightButton");
			Assert.True(Until(() => SceneData.OpenPopups().Count == 1, 3000, true));
			dialog = SceneData.OpenPopups().Single();
			Assert.Equal(Localize.S("popup_network_error_body"), SceneData.Text(dialog, "m_Message"));
			Assert.Equal(Localize.S("button_retry"), SceneData.Text(dialog, "m_RightButton"));
			// None of the three refused purchases took any LOV.
			Assert.Equal(100, cSystem.VIPGameMgr.lovCount.totalCount);
		}
	}

	[Fact]
	public void ALovPurchaseMeetsTheBillingStandInAndEndsUnpaid()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			var shop = Load<cSceneShop>("Shop", 2);
			var products = shop.GetComponentInChildren<cIAPShopList>().GetComponentsInChildren<cIAPShopListItem>();
			Assert.Equal(new[] { "LOV 120", "LOV 650", "LOV 1,400", "LOV 3,800" }, products.Select(p => p.title.text));
			Assert.Equal("1,200", products[2].price.text);

			Parts.Press(products[0].GetComponent<Button>());
			Assert.True(Until(() => SceneData.OpenPopups().Count == 1, 600, true));
			Assert.Equal(Localize.S("popup_purchase_unsupport_body"), SceneData.Text(SceneData.OpenPopups().Single(), "m_Message"));
			Assert.Equal(100, cSystem.VIPGameMgr.lovCount.totalCount);
			// The refused store purchase leaves no receipt saved.
			Assert.False(cSystem.PrefMgr.ReceiptData.HasReceipt());
		}
	}

	[Fact]
	public void TheLegalTextAndTheLovDetailAreShown()
	{
		using (new ServerHost())
		{
			Open<cSceneCaution>("Caution");
			SceneData.LoggedIn();
			// Set before Shop loads, so the LOV detail reads 1234 free and 56 paid, shown with a
			// thousands separator.
			cSystem.VIPGameMgr.SetGameData(new ResGetGameData { keys = { "lov" }, lov = { free = 1234, payed = 56 } });
			var shop = Load<cSceneShop>("Shop", 2);
			shop.OpenLegal();
			Assert.True(shop.legalPopup.popup.IsOpen);
			Assert.Equal(cSystem.VIPGameMgr.GetLegalText(), shop.legalPopup.scrollableText.Data.text);
			shop.OpenLOVDetail();
			Assert.True(shop.lovPopup.popup.IsOpen);
			Assert.Equal("56", shop.lovDetalPayed.Data.text);
			Assert.Equal("1,234", shop.lovDetalFree.Data.text);
		}
	}
}
