using UnityEngine;

namespace Library.Common
{
	/// <summary>
	/// Constants and shared types of the game's library: the notices subjects send, tween
	/// triggers and directions, PlayMaker event names and the frame rates.
	/// </summary>
	public class cnxDefine
	{
		/// Frame rate of the scenes.
		public const int DEFAULT_FPS = 30;
		/// Frame rate while a scene is loading through Transition.
		public const int HI_SPEED_FPS = 60;
		/// Key of the HMAC-SHA256 that signs saved files.
		public const string SHA256_KEY = "cnxDefine.SHA256_KEY:save-data-signature";

		/// <summary>
		/// Commands of the notices a subject sends to its observers.
		/// </summary>
		public enum eSendType
		{
			ConnectBegin,
			ConnectFinished,
			ConnectError,
			ConnectTimeOut,
			ServerError,
			GetAssetBundle,
			ReleaseSound,
			OnDestroy,
			Success,
			Failed,
			BillingNotSupported,
			ProductListReceived,
			ProductListRequestFailed,
			PurchaseSucceeded,
			PurchaseFailed,
			PurchaseCancelled,
			PurchaseItemAlreadyOwned,
			PurchaseItemNotOwned,
			ConsumePurchaseSucceeded,
			ConsumePurchaseFailed,
			ReceiptSucceeded,
		}

		/// <summary>
		/// The pointer or selection event that plays a tween or a sound.
		/// </summary>
		public enum eTrigger
		{
			Click,
			HoverEnter,
			HoverLeave,
			PressDown,
			PressUp,
			DragEnter,
			DragLeave,
			DragOver,
			DragDrop,
			Scroll,
			Move,
			SelectEnter,
			SelectLeave,
			Select,
			Submit,
			Cancel,
		}

		/// <summary>
		/// Direction a tween plays in.
		/// </summary>
		public enum eDirection
		{
			Forward,
			Reverse,
			Toggle,
		}

		/// <summary>
		/// What playing does with a disabled target.
		/// </summary>
		public enum eEnableCondition
		{
			DoNothing,
			EnableThenPlay,
		}

		/// <summary>
		/// Whether the target is disabled once its tweens have finished.
		/// </summary>
		public enum eDisableCondition
		{
			DoNotDisable,
			DisableWhenFinished,
		}

		/// <summary>
		/// Two states, also used as indices.
		/// </summary>
		public enum eStateON
		{
			ON,
			OFF,
		}

		/// <summary>
		/// Names of the PlayMaker events the code sends.
		/// </summary>
		public class cPlayMaker
		{
			public const string ERROR_TO_TITLE = "ERROR_TO_TITLE";
			public const string TO_EDIT_BIRTHDAY = "TO_EDIT_BIRTHDAY";
			public const string TO_EDIT_PREFECTURE = "TO_EDIT_PREFECTURE";
			public const string TO_EDIT_PERSONALITY = "TO_EDIT_PERSONALITY";
			public const string TO_SHOW_CLOSENESS = "TO_SHOW_CLOSENESS";
			public const string TO_SHOW_ITEMS = "TO_SHOW_ITEMS";
		}

		/// <summary>
		/// An asset in an asset bundle: the bundle's name and the asset's name.
		/// </summary>
		[System.Serializable]
		public class cAssetBundleInfo
		{
			public string AssetBundle;
			public string Asset;
		}
	}
}
