/// <summary>
/// ローカライズKey
/// </summary>
public static class LocalizeKey {
	/// <summary>
	/// Button label keys. In this class each value is the snake_case form of its constant's name.
	/// Only the string reaches a lookup, so renaming a constant is harmless, but editing a string
	/// breaks every lookup that used it.
	/// </summary>
	public const string ButtonYes = "button_yes";
	public const string ButtonNo = "button_no";
	public const string ButtonCancel = "button_cancel";
	public const string ButtonOk = "button_ok";
	public const string ButtonRetry = "button_retry";
	public const string ButtonTitle = "button_title";
	public const string ButtonClose = "button_close";
	public const string ButtonReconnect = "button_reconnect";
	public const string ButtonHome = "button_home";
	public const string ButtonStore = "button_store";

	/// <summary>
	/// Popup keys mostly come in pairs that share a prefix, one ending in _caption and one in
	/// _body.
	/// </summary>
	public const string PopupUnknownErrorCaption = "popup_unknown_error_caption";
	public const string PopupUnknownErrorBody = "popup_unknown_error_body";
	/// <summary>
	/// Network error keys cover four kinds (error, timeout, update, servererror), each with a
	/// caption and a body.
	/// </summary>
	public const string PopupNetworkErrorCaption = "popup_network_error_caption";
	public const string PopupNetworkErrorBody = "popup_network_error_body";
	public const string PopupNetworkTimeoutCaption = "popup_network_timeout_caption";
	public const string PopupNetworkTimeoutBody = "popup_network_timeout_body";
	public const string PopupNetworkUpdateCaption = "popup_network_update_caption";
	public const string PopupNetworkUpdateBody = "popup_network_update_body";
	public const string PopupNetworkServererrorCaption = "popup_network_servererror_caption";
	public const string PopupNetworkServererrorBody = "popup_network_servererror_body";
	public const string PopupVersionupCaption = "popup_versionup_caption";
	public const string PopupVersionupBody = "popup_versionup_body";
	/// <summary>
	/// This body key has no matching required-versionup caption; the nearest caption key is
	/// PopupVersionupCaption above.
	/// </summary>
	public const string PopupRequiredVersionupBody = "popup_required_versionup_body";
	public const string PopupNewresourceCaption = "popup_newresource_caption";
	public const string PopupNewresourceBody = "popup_newresource_body";
	public const string PopupNoLovCaption = "popup_no_lov_caption";
	public const string PopupNoLovBody = "popup_no_lov_body";
	public const string PopupHadManyCaption = "popup_had_many_caption";
	public const string PopupHadManyBody = "popup_had_many_body";
	/// <summary>
	/// Item purchase keys: the body constants end in Format, as their strings do, while the
	/// captions do not.
	/// </summary>
	public const string PopupBuyItemCaption = "popup_buy_item_caption";
	public const string PopupBuyItemBodyFormat = "popup_buy_item_body_format";
	public const string PopupBoughtItemCaption = "popup_bought_item_caption";
	public const string PopupBoughtItemBodyFormat = "popup_bought_item_body_format";
	public const string PopupRenewTransfercodeCaption = "popup_renew_transfercode_caption";
	public const string PopupRenewTransfercodeBody = "popup_renew_transfercode_body";
	/// <summary>
	/// Purchase keys break the caption/body pairing: two captions are followed by six bodies that
	/// have no caption of their own.
	/// </summary>
	public const string PopupPurchaseCaption = "popup_purchase_caption";
	public const string PopupPurchaseErrorCaption = "popup_purchase_error_caption";
	public const string PopupPurchaseUnsupportBody = "popup_purchase_unsupport_body";
	public const string PopupPurchaseFailedBody = "popup_purchase_failed_body";
	public const string PopupPurchaseHasReceiptBody = "popup_purchase_has_receipt_body";
	public const string PopupPurchaseInvalidReceiptBody = "popup_purchase_invalid_receipt_body";
	public const string PopupPurchasePendingReceiptBody = "popup_purchase_pending_receipt_body";
	public const string PopupPurchaseSucceededBodyFormat = "popup_purchase_succeeded_body_format";
	/// <summary>
	/// Date request keys add a third kind, a submessage format, alongside caption and body.
	/// </summary>
	public const string PopupRequestDateCaption = "popup_request_date_caption";
	public const string PopupRequestDateBody = "popup_request_date_body";
	public const string PopupRequestDateSubmessageFormat = "popup_request_date_submessage_format";
	public const string PopupCancelRequestDateCaption = "popup_cancel_request_date_caption";
	public const string PopupCancelRequestDateBody = "popup_cancel_request_date_body";
	/// <summary>
	/// Authorize-play-date has one caption but two bodies, a FromPlayer format and a plain
	/// FromCharacter text, the same split DateInviteType codes as 1 and 2.
	/// </summary>
	public const string PopupAuthorizePlayDateCaption = "popup_authorize_play_date_caption";
	public const string PopupAuthorizePlayDateFromPlayerBodyFormat = "popup_authorize_play_date_from_player_body_format";
	public const string PopupAuthorizePlayDateFromCharacterBody = "popup_authorize_play_date_from_character_body";
	public const string PopupRejectRequestDateCaption = "popup_reject_request_date_caption";
	public const string PopupRejectRequestDateBody = "popup_reject_request_date_body";
	public const string PopupCancelAuthorizePlayDateCaption = "popup_cancel_authorize_play_date_caption";
	public const string PopupCancelAuthorizePlayDateBody = "popup_cancel_authorize_play_date_body";
	/// <summary>
	/// Ending-date keys: cancel-continuable, end-of-date and continuable, the last with a body
	/// format.
	/// </summary>
	public const string PopupCancelContinuableDateCaption = "popup_cancel_continuable_date_caption";
	public const string PopupCancelContinuableDateBody = "popup_cancel_continuable_date_body";
	public const string PopupEndOfDateCaption = "popup_end_of_date_caption";
	public const string PopupEndOfDateBody = "popup_end_of_date_body";
	public const string PopupContinuableDateCaption = "popup_continuable_date_caption";
	public const string PopupContinuableDateBodyFormat = "popup_continuable_date_body_format";
	/// <summary>
	/// ADV popups: a load error and an ask-close prompt, each with a caption and a body.
	/// </summary>
	public const string PopupAdvLoadErrorCaption = "popup_adv_load_error_caption";
	public const string PopupAdvLoadErrorBody = "popup_adv_load_error_body";
	public const string PopupAskCloseAdvCaption = "popup_ask_close_adv_caption";
	public const string PopupAskCloseAdvBody = "popup_ask_close_adv_body";

	/// <summary>
	/// These keys end in _talk_text rather than caption or body, and are paired as request and
	/// cancel.
	/// </summary>
	public const string RequestDateTalkText = "request_date_talk_text";
	public const string CancelRequestDateTalkText = "cancel_request_date_talk_text";

	/// <summary>
	/// Title keys; every one ends in _title.
	/// </summary>
	public const string ProfileTitle = "profile_title";
	public const string EditBirthdayTitle = "edit_birthday_title";
	public const string EditPrefectureTitle = "edit_prefecture_title";
	public const string EditPersonalityTitle = "edit_personality_title";
	public const string ShowClosenessTitle = "show_closeness_title";
	public const string ShowItemTitle = "show_item_title";

	/// <summary>
	/// Gift and item-shop keys mix Format-suffixed ones with plain ones, such as GiftNoLimit, which
	/// shares the gift_ prefix with GiftLimitFormat.
	/// </summary>
	public const string GiftLimitFormat = "gift_limit_format";
	public const string GiftNoLimit = "gift_no_limit";
	public const string GiftLovFormat = "gift_lov_format";
	public const string GiftItemCountFormat = "gift_item_count_format";
	public const string ItemShopPriceFormat = "item_shop_price_format";
	public const string ItemShopStockFormat = "item_shop_stock_format";
	public const string ItemShopDisplayOnlyPrice = "item_shop_display_only_price";

	/// <summary>
	/// Of these four message keys, only PlayerSendStamp lacks the Format suffix.
	/// </summary>
	public const string PlayerSendStamp = "player_send_stamp";
	public const string CharacterSendStampFormat = "character_send_stamp_format";
	public const string PlayerSendPresentFormat = "player_send_present_format";
	public const string InDateMessageFormat = "in_date_message_format";

	/// <summary>
	/// Preset and present keys differ by one letter in both name and string, so check which one is
	/// meant before using either.
	/// </summary>
	public const string PresetUseStatusFormat = "preset_use_status_format";
	public const string PresentUseFormat = "present_use_format";

	/// <summary>
	/// Short status keys with no group prefix.
	/// </summary>
	public const string NowSending = "now_sending";
	public const string LackLov = "lack_lov";
}
