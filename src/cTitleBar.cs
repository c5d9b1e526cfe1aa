/*
 * Drives the main title bar: title text, background colour, back button, a live count display and
 * a shop popup for buying more. Start shows the current total and subscribes to the scene's "lov"
 * update notices so the number follows changes. OpenLOVShop creates the shop popup, whose item
 * clicks reach BuyIAP. BuyIAP closes the popup and starts a purchase through the scene when the
 * product exists and may be obtained.
 */
using UnityEngine;
using UnityEngine.UI;
using Library.Common;

/// <summary>
/// メインで使用するタイトルバー
/// </summary>
[AddComponentMenu("Scripts/VIP/TitleBar")]
[DisallowMultipleComponent]
public class cTitleBar : cMonoBehaviourEx
{
	[SerializeField] private Image background;
	[SerializeField] private Text title;
	[SerializeField] private Button backButton;
	[SerializeField] private GameObject lovStatus;
	[SerializeField] private cLiteNumber lovValue;
	[SerializeField] private GameObject lovShopPopupPrefab;
	private cPopupCustom lovShopPopup = null;

	public cTitleBar()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		lovValue.SetIntValue(cSystem.VIPGameMgr.lovCount.totalCount);

		// The current scene must be a VIPSceneBase; otherwise the as-cast yields null and the next
		// call throws.
		VIPSceneBase scene = cSystem.SceneCtrl.Scene as VIPSceneBase;
		scene.AttachGameUpdatedObserver("lov", reason => {
			lovValue.SetIntValue(cSystem.VIPGameMgr.lovCount.totalCount);
		});
	}

	/// <summary>
	/// 戻るボタンの切り替え処理
	/// </summary>
	public void SetBackButtonActivate(bool s )
	{
		this.backButton.SafeSetActivate (s);
	}

	public void SetBackgroundColor(Color color)
	{
		this.background.color = color;
	}

	/// <summary>
	/// 画面Textの変更
	/// </summary>
	public void SetTitleText(string s)
	{
		this.title.text = s; 
	}

	public void OnBack()
	{
		CommonResource.PlayClick();
		// Broadcasts BACK to every PlayMaker FSM; the actual back navigation happens in those
		// state machines.
		PlayMakerFSM.BroadcastEvent ("BACK");
	}
	
	public void OpenLOVShop()
	{
		CommonResource.PlayClick();
		// Closing any earlier popup first keeps at most one shop instance referenced.
		CloseLovShopPopup();

		GameObject duplicate = Utils.InstantiateWithParent(lovShopPopupPrefab, cSystem.SceneCtrl.Scene.GetPopupTarget());

		var shopList = duplicate.GetComponentInChildren<cIAPShopList>();
		shopList.onClick.AddListener(BuyIAP);

		lovShopPopup = duplicate.GetComponent<cPopupCustom>();
		lovShopPopup.popup.SetCloseButtonEvent(() => {
			// Clearing the reference when the close button is used stops CloseLovShopPopup from
			// closing the popup a second time.
			lovShopPopup = null;
		});
		lovShopPopup.OpenDynamic();
	}

	void BuyIAP(string productId)
	{
		CommonResource.PlayClick();
		CloseLovShopPopup();

		var productData = cSystem.VIPGameMgr.GetIAPProductData(productId);
		if(productData == null)
		{
			Log.Error( "invalid item id " + productId );
			return;
		}

		// Checked before any purchase starts; a refusal shows a notice and no purchase begins.
		if(!VIP.CanObtainPayedLOV( productData ))
		{
			VIP.ShowNotObtainPopup();
			return;
		}
		
		VIPSceneBase scene = cSystem.SceneCtrl.Scene as VIPSceneBase;
		scene.StartPurchase( productData.productId );
	}

	private void CloseLovShopPopup()
	{
		if (lovShopPopup != null)
		{
			lovShopPopup.Close();
			lovShopPopup = null;
		}
	}
}
