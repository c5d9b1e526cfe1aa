/*
 * Routes in-app billing requests from game objects to Google Play billing and relays the results
 * back. Each public request, purchase or consume call first checks whether the platform item is
 * busy. It then makes the caller the manager's sole observer and forwards the call to a lazily
 * created child component, with the manager itself as that component's observer. The component
 * calls GoogleIAB, and its event handlers clear the busy flag and post one command with its
 * arguments. The manager's Notify copies that data into its own subject data and sends it on to
 * the caller.
 */
using Prime31;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Scripts/Manager/PurchaseManager")]
public sealed class cPurchaseManager : Library.DesignPattern.cSingleton< cPurchaseManager > {
	#region Sub classes

	//=========================================================================
	// コミュニケーションクラス

	public class ProductInfo {
		public string	productId;			// 商品ID
		public string	title;				// 商品名
		public string	description;		// 商品詳細
		public string	formattedPrice;		// 商品価格（文字列）
	}

	/// <summary>
	/// Built from a GooglePurchase in both success handlers; consumed is false for a purchase
	/// result and true for a consume result, which lets a receiver tell the two replies apart.
	/// </summary>
	public class ReceiptData {
		public string	productId;			// 商品ID
		public string	orderId;
		public bool		consumed;			// 消費を行ったかどうか。falseなら「まだ」
		public string	receipt;			// レシートデータ
		public string	originalJson;
		public string	signature;
	}



	//=========================================================================
	// 実装クラス

	abstract class cPurchaseItem : cMonoBehaviourEx {
		/// <summary>
		/// Busy flag read by the manager's guard: each request method sets it true, and each result
		/// handler or immediate billing-unsupported reply sets it back to false.
		/// </summary>
		public bool			IsProcessing { get; protected set; }	// 処理中か
		protected bool		IsInit { get; private set; }			// 初期化済みか？
		/// <summary>
		/// Keeps event subscriptions paired: it is set after subscribing on enable and cleared
		/// after unsubscribing on disable, so an enable/disable cycle never subscribes the handlers
		/// twice.
		/// </summary>
		protected bool		IsCallbackInit { get; set; }			// コールバック設定済みか？
		/// <summary>
		/// Remembered from the latest purchase or consume call, because the already-owned and
		/// not-owned failures receive only a message and a code, not the product.
		/// </summary>
		protected string	productId { get; private set; }			// 対象の商品ID

		// コマンドの実行を通知する
		public virtual void	RequestProductData( cMonoBehaviourEx observer, string[] productIds ) {
			// observer を追加
			ClearObserver();
			// Each request replaces any previous observer, so only the latest caller, in practice
			// the manager, receives the result.
			AttachObserver( observer );

			IsProcessing = true;
		} // func cPurchaseManager.cPurchaseManager.RequestProductData


		public virtual void	Purchase( cMonoBehaviourEx observer, string productId, string developerPayload ) {
			// observer を追加
			ClearObserver();
			AttachObserver( observer );

			IsProcessing = true;
			this.productId = productId;
		} // func cPurchaseManager.cPurchaseManager.Purchase

		public virtual void	ConsumePurchase( cMonoBehaviourEx observer, string productId ) {
			// observer を追加
			ClearObserver();
			AttachObserver( observer );

			IsProcessing = true;
			this.productId = productId;
		} // func cPurchaseManager.cPurchaseManager.ConsumePurchase


		public virtual void	CallOnEnable() {
			// IsInit stays true through disable and re-enable, so the billing service is set up
			// once per run until CallOnApplicationQuit clears it.
			IsInit = true;
		} // func cPurchaseManager.cPurchaseItem.CallOnEnable

		public virtual void	CallOnDisable() {}

		public virtual void	CallOnApplicationQuit() {
			IsInit = false;
		} // func cPurchaseManager.cPurchaseItem.CallOnApplicationQuit


		protected bool	SendSubjectMessage( Library.Common.cnxDefine.eSendType type, params object[] obj ) {
			// Clearing first means each message carries exactly one command with its arguments,
			// which the manager's Notify then copies out.
			m_pSubjectData.Clear();

			m_pSubjectData.Add( type, obj );

			return SendSubject();
		} // func cPurchaseManager.cPurchaseItem.SendSubjectMessage
	} // class cPurchaseManager.cPurchaseItem


	class cPurchaseItemAndroid : cPurchaseItem {
		#region Enum

		// Google Play側のエラーコード
		private const int BILLING_RESPONSE_RESULT_OK = 0;
		/// <summary>
		/// These codes are compared in OnPurchaseFailed; only the already-owned, not-owned and the
		/// two user-cancel codes get their own message type, and every other code falls through to
		/// the default.
		/// </summary>
		private const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
		private const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
		private const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
		private const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5;
		private const int BILLING_RESPONSE_RESULT_ERROR = 6;
		private const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
		private const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

		private const int IABHELPER_ERROR_BASE = -1000;
		private const int IABHELPER_REMOTE_EXCEPTION = -1001;
		private const int IABHELPER_BAD_RESPONSE = -1002;
		private const int IABHELPER_VERIFICATION_FAILED = -1003;
		private const int IABHELPER_SEND_INTENT_FAILED = -1004;
		private const int IABHELPER_USER_CANCELLED = -1005;
		private const int IABHELPER_UNKNOWN_PURCHASE_RESPONSE = -1006;
		private const int IABHELPER_MISSING_TOKEN = -1007;
		private const int IABHELPER_UNKNOWN_ERROR = -1008;
		private const int IABHELPER_SUBSCRIPTIONS_NOT_AVAILABLE = -1009;
		private const int IABHELPER_INVALID_CONSUMPTION = -1010;
		#endregion // enum


		#region variables

		/// <summary>
		/// False until the billing-supported event fires after init, so requests made before that
		/// answer BillingNotSupported at once instead of reaching Google Play.
		/// </summary>
		private bool	billingSupported;		// サポートしているかどうか

		#endregion // variables



		
		#region Request, Purchase, Consume
		
		#region Request Control
		// コマンドの実行を通知する
		public override void	RequestProductData( cMonoBehaviourEx observer, string[] productIds ) {
			base.RequestProductData(
				observer: observer,
				productIds: productIds
			);

			// Without billing support no plugin callback will arrive, so the busy flag is cleared
			// here and the failure is reported synchronously to the observer.
			if( billingSupported ) {
				GoogleIAB.queryInventory( productIds );
			} else {
				IsProcessing = false;
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.BillingNotSupported, "Billing not supported." );
			}
		} // func cPurchaseManager.cPurchaseManager.RequestProductData

		#endregion // Request Control

		#region Purchase Control
		public override void	Purchase( cMonoBehaviourEx observer, string productId, string developerPayload ) {
			base.Purchase (
				observer: observer,
				productId: productId,
				developerPayload: developerPayload
			);

			if( billingSupported ) {
				GoogleIAB.purchaseProduct( productId, developerPayload );
			} else {
				IsProcessing = false;
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.BillingNotSupported, "Billing not supported." );
			}
		} // func cPurchaseManager.cPurchaseManager.Purchase
		#endregion // Purchase Control

		#region Consume Control
		public override void ConsumePurchase( cMonoBehaviourEx observer, string productId ) {
			base.ConsumePurchase (
				observer: observer,
				productId: productId
			);

			// Unlike request and purchase, this does not check billingSupported; the result
			// arrives only through the consume success or failure events.
			GoogleIAB.consumeProduct( productId );
		} // func cPurchaseManager.cPurchaseManager.ConsumePurchase
		#endregion // Consume Control
		#endregion // Request, Purchase, Consume

		


		#region control

		// 初期化時
		public override void	CallOnEnable() {
			// Handlers are added once per enable; CallOnDisable removes them and clears the flag,
			// so the next enable adds them again.
			if( !IsCallbackInit ) {
				// billing is supported
				GoogleIABManager.billingSupportedEvent += OnBillingSupported;
				GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;

				// Setup the SKUs so we can get the prices for our store
				GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;

				// These fire when purchasing/consuming items
				GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
				GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
				GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
				GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;

				// 設定済み
				IsCallbackInit = true;
			}

			if( !IsInit ) {
				// The license key comes from the global define table; if that table is missing,
				// init is skipped and only an error is logged.
				if( cSystem.GlobalDefine != null ) {
					GoogleIAB.init( cSystem.GlobalDefine.GetValue( "LICENSE_KEY_ANDROID" ) );
					GoogleIAB.setAutoVerifySignatures( true );
				} else {
					Log.Error( "GlobalDefine is null" );
				}
			}

			// Logging follows the debug setting on every enable, not only the first one.
			GoogleIAB.enableLogging( Utils.IsAvailableDebug() );

			base.CallOnEnable();
		} // func cPurchaseManager.cPurchaseItem.CallOnEnable


		public override void CallOnDisable() {
			if( IsCallbackInit ) {
				GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
				GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;

				GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;

				GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
				GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
				GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
				GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;

				IsCallbackInit = false;
			}

			base.CallOnDisable();
		} // func cPurchaseManager.cPurchaseItem.CallOnDisable


		public override void CallOnApplicationQuit() {
			// The service is unbound only if init ran in this run; the base call then clears
			// IsInit.
			if( IsInit ) {
				GoogleIAB.unbindService();
			}

			base.CallOnApplicationQuit();
		} // func cPurchaseManager.cPurchaseItem.CallOnApplicationQuit

		#endregion // control




		#region callback functions

		private void OnBillingSupported() {
			billingSupported = true;
		} // func cPurchaseManager.cPurchaseItem.OnBillingSupported


		private void OnBillingNotSupported( string errorMessage ) {
			billingSupported = false;
		} // func cPurchaseManager.cPurchaseItem.OnBillingNotSupported



		
		/// <summary>
		/// Each SKU becomes a ProductInfo, with the plugin's price string going into
		/// formattedPrice, and the whole list is sent as a single argument.
		/// </summary>
		private void OnQueryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) {
			IsProcessing = false;

			var products = skus.Select(
				n => new ProductInfo {
					productId = n.productId,
					title = n.title,
					description = n.description,
					formattedPrice = n.price,
				}
			).ToList();

			SendSubjectMessage( Library.Common.cnxDefine.eSendType.ProductListReceived, products );
		} // func cPurchaseManager.cPurchaseItem.OnQueryInventorySucceeded



		
		private void OnQueryInventoryFailed( string errorMessage ) {
			IsProcessing = false;
			Log.Warn( "OnQueryInventoryFailed: " + errorMessage );

			SendSubjectMessage( Library.Common.cnxDefine.eSendType.ProductListRequestFailed, errorMessage );
		} // func cPurchaseManager.cPurchaseItem.OnQueryInventoryFailed



		#region On Purchase
		private void OnPurchaseSucceeded( GooglePurchase purchase ) {
			IsProcessing = false;

			// consumed false marks this as a purchase reply, telling it apart from the consume
			// reply that reuses the same ReceiptData shape.
			var r = new ReceiptData {
				productId = purchase.productId,
				orderId = purchase.orderId,
				consumed = false,
				originalJson = purchase.originalJson,
				signature = purchase.signature,
			};

			SendSubjectMessage( Library.Common.cnxDefine.eSendType.PurchaseSucceeded, r );
		} // func cPurchaseManager.cPurchaseItem.OnPurchaseSucceeded



		
		private void OnPurchaseFailed( string errorMessage, int response ) {
			IsProcessing = false;
			Log.Warn( "OnPurchaseFailed: " + errorMessage + ", " + response );

			// Example: response 7 sends PurchaseItemAlreadyOwned with the stored productId; 1 or
			// -1005 send PurchaseCancelled with the message; 6 reaches the default and sends the
			// message together with 6.
			switch( response ) {
			case BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED:
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.PurchaseItemAlreadyOwned, productId );
				break;
			case BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED:
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.PurchaseItemNotOwned, productId );
				break;
			case IABHELPER_USER_CANCELLED:
			case BILLING_RESPONSE_RESULT_USER_CANCELED:
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.PurchaseCancelled, errorMessage );
				break;

			// その他は一緒にしても問題ない
			default:
				SendSubjectMessage( Library.Common.cnxDefine.eSendType.PurchaseFailed, errorMessage, response );
				break;
			}
		} // func cPurchaseManager.cPurchaseItem.OnPurchaseFailed

		#endregion // On Purchase




		#region On Consume
		private void OnConsumePurchaseSucceeded( GooglePurchase purchase ) {
			IsProcessing = false;

			// ここでuser idの消費期限延長とか永久機関を行うとどうにでもなるので必ず外部で処理を行い、
			// 内容が反映されるまでローディングスクリーンを出すようにすること。

			var r = new ReceiptData {
				productId = purchase.productId,
				orderId = purchase.orderId,
				consumed = true,
				originalJson = purchase.originalJson,
				signature = purchase.signature,
			};

			SendSubjectMessage( Library.Common.cnxDefine.eSendType.ConsumePurchaseSucceeded, r );
		} // func cPurchaseManager.cPurchaseItem.OnConsumePurchaseSucceeded



		
		private void OnConsumePurchaseFailed( string errorMessage ) {
			IsProcessing = false;
			Log.Warn( "OnConsumePurchaseFailed: " + errorMessage );

			// サーバーからのレスポンス系はこっち
			SendSubjectMessage( Library.Common.cnxDefine.eSendType.ConsumePurchaseFailed, errorMessage );
		} // func cPurchaseManager.cPurchaseItem.OnConsumePurchaseFailed

		#endregion // On Consume

		#endregion // callback functions
	} // class cPurchaseManager.cPurchaseItemAndroid


	#endregion // Sub classes


	#region variables

	/// <summary>
	/// Created on first access through the item property and reused afterwards; nothing here
	/// replaces it.
	/// </summary>
	private cPurchaseItem		_item;

	#endregion // variables



	#region accessor

	private cPurchaseItem		item {
		get {
			if( _item == null ) {
				// The component lives on its own child object named PurchaseItem under the
				// manager, and its Call methods run only when the manager forwards its own Unity
				// messages.
				var go = new GameObject( "PurchaseItem" );
				go.SafeSetParent( this );

				_item = AddPlatform( go );
			}

			return _item;
		}
	} // prop cPurchaseManager.item

	#endregion // accessor


	#region Request, Purchase, Consume
	#region Request Control
	/// <summary>
	/// Every public entry point has the same shape: reject if busy, make the caller the only
	/// observer, then forward with this manager as the item's observer so that results come back
	/// through Notify.
	/// </summary>
	public void	RequestProductData( cMonoBehaviourEx observer, string[] productIds ) {

		// 処理中は無視
		if( GuardIsPurchasing( observer ) ) {
			return;
		}

		// observer を追加
		ClearObserver();
		AttachObserver( observer );

		item.RequestProductData(
			observer: this,
			productIds: productIds
		);
	} // func cPurchaseManager.RequestProductData
	#endregion // Request Control

	#region Purchase Control
	public void	Purchase( cMonoBehaviourEx observer, string productId, string developerPayload ) {

		// 処理中は無視
		if( GuardIsPurchasing( observer ) ) {
			return;
		}

		// observer を追加
		ClearObserver();
		AttachObserver( observer );

		item.Purchase(
			observer: this,
			productId: productId,
			developerPayload: developerPayload
		);
	} // func cPurchaseManager.Purchase
	#endregion // Purchase Control

	#region Consume Control
	public void	ConsumePurchase( cMonoBehaviourEx observer, string productId ) {

		// 処理中は無視
		if( GuardIsPurchasing( observer ) ) {
			return;
		}

		// observer を追加
		ClearObserver();
		AttachObserver( observer );

		item.ConsumePurchase(
			observer: this,
			productId: productId
		);
	} // func cPurchaseManager.ConsumePurchase
	#endregion // Consume Control
	#endregion // Request, Purchase, Consume

	/// <summary>
	/// A busy caller is answered directly through observer.Notify rather than through the observer
	/// list, so the caller of the running request keeps its place. The reply is PurchaseFailed with
	/// code -1 for every kind of operation, product queries and consumes included.
	/// </summary>
	private bool		GuardIsPurchasing( cMonoBehaviourEx observer ) {
		// 処理中は無視
		if( item.IsProcessing ) {
			Log.Warn( "now purchasing" );
			
			// エラーコードははっきりさせる
			m_pSubjectData.Clear();
			m_pSubjectData.Add( Library.Common.cnxDefine.eSendType.PurchaseFailed, "now purchasing", -1 );

			observer.Notify( this );

			return true;
		}

		return false;
	} // func cPurchaseManager.GuardIsPurchasing



	#region Unity Messages

	private void	OnEnable() {
		// The first enable also creates the platform item through the property getter.
		item.CallOnEnable();
	} // func cPurchaseManager.OnEnable


	
	private void	OnDisable() {
		item.CallOnDisable();
	} // func cPurchaseManager.OnDisable


	private void	OnApplicationQuit() {
		item.CallOnApplicationQuit();
	} // func cPurchaseManager.OnApplicationQuit

	#endregion // Unity Messages



	#region Notify Reply

	// 終了通知を受け取る
	public override bool	Notify( cMonoBehaviourEx subject ) {
		// Only messages from a platform item are relayed; base.Notify runs for any subject.
		if( subject
			&& subject.SubjectData != null
			&& subject is cPurchaseItem ) {
			
			// データを転送しないとforeachが死ぬ
			m_pSubjectData.Clear();

			// Each command and argument pair is copied in order, so the caller sees the same data
			// the item posted.
			for( int i = 0; i < subject.SubjectData.Count(); ++i ) {
				m_pSubjectData.Add( subject.SubjectData[ i ].Command, subject.SubjectData[ i ].Argument );
			}
			
			SendSubject();			// observerが存在しないけど、subjectは送らないと永遠に居座る
		}

		return base.Notify( subject );
	} // func cPurchaseManager.Notify

	#endregion // Notify Reply



	private static cPurchaseItem AddPlatform( GameObject go ) {
		return go.AddComponent< cPurchaseItemAndroid >();
	} // func cPurchaseManager.AddPlatform
} // class cPurchaseManager
