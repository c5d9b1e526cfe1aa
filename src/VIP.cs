/*
 * Collects game-wide caps, sentinel IDs of −1, page sizes and profile choice lists, together with
 * static helpers. The helpers clean up and shorten text, format dates and numbers, look up list
 * indexes, fetch sprites through the object pool, and check item and LOV totals against their caps
 * before granting. Nested classes hold plain data, and LOVCount also spends LOV. Several helpers
 * read live state through cSystem managers, so their answers depend on the current game data.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム内での定数やパスの定義に使うクラス
/// </summary>

public static class VIP
{
	/// <summary>
	/// 所持恋心WP(有料)の最大
	/// </summary>
	public const int PayedLOVMax = 999999999;

	/// <summary>
	/// 所持恋心WP(無料)の最大
	/// </summary>
	public const int FreeLOVMax = 999999999;

    /// <summary>
    /// 所持恋心WP(合計)の表記上の最大
    /// </summary>
    public const int LOVDisplayMax = 999999999;

	/// <summary>
	/// アイテム所持可能最大数
	/// </summary>
	public const int ItemCountMax = 99;

	/// <summary>
	/// 無指定スタンプID
	/// </summary>
	public const int StampId_None = -1;

	/// <summary>
	/// 無指定アイテムID
	/// </summary>
	public const int ItemId_None = -1;

	/// <summary>
	/// 無指定キャラID
	/// </summary>
	public const int CharId_None = -1;

	/// <summary>
	/// 無指定メンバーID
	/// </summary>
	public const int MemberId_None = -1;

	/// <summary>
	/// 無指定メッセージID
	/// </summary>
	public const long MessageId_None = -1L;

	/// <summary>
	/// SE/VOiceのトークンID
	/// </summary>
	public const int Token_None = -1;

	/// <summary>
	/// ホームNEWS・テレホンの１回読込数
	/// </summary>
	public const int NewsGetUnitCount = 10;

	/// <summary>
	/// ギフトBOXの１回読込数
	/// </summary>
	public const int GiftGetUnitCount = 50;

	/// <summary>
	/// メッセージBOXの１回読込数
	/// </summary>
	public const int MessageGetUnitCount = 20;

	/// <summary>
	/// キャラ別コンタクトの１回読込数
	/// </summary>
	public const int ContactGetUnitCount = 10;

	/// <summary>
	/// ローカルメッセージの１回読込数
	/// </summary>
	public const int LocalMessageGetUnitCount = 20;

	/// <summary>
	/// プロフィール：ギフト期限無限
	/// </summary>
	public static readonly DateTime GiftNoLimitDate = new DateTime(3000, 1, 1);

	/// <summary>
	/// プロフィール：県リスト
	/// </summary>
	public static readonly string[] PrefectureList = {
		"北海道",
		"青森県",
		"岩手県",
		"宮城県",
		"秋田県",
		"山形県",
		"福島県",
		"茨城県",
		"栃木県",
		"群馬県",
		"埼玉県",
		"千葉県",
		"東京都",
		"神奈川県",
		"新潟県",
		"富山県",
		"石川県",
		"福井県",
		"山梨県",
		"長野県",
		"岐阜県",
		"静岡県",
		"愛知県",
		"三重県",
		"滋賀県",
		"京都府",
		"大阪府",
		"兵庫県",
		"奈良県",
		"和歌山県",
		"鳥取県",
		"島根県",
		"岡山県",
		"広島県",
		"山口県",
		"徳島県",
		"香川県",
		"愛媛県",
		"高知県",
		"福岡県",
		"佐賀県",
		"長崎県",
		"熊本県",
		"大分県",
		"宮崎県",
		"鹿児島県",
		"沖縄県",
		"その他"
	};
	/// <summary>
	/// プロフィール：都道府県「未指定」時のインデックス
	/// </summary>
	public const int PrefectureListDefaultIndex = 0;
	/// <summary>
	/// プロフィール：都道府県値からインデックスへ変換する際に未定義の場合に返すインデックス
	/// </summary>
	public static readonly int PrefectureListOtherIndex = VIP.PrefectureList.Length - 1;

	/// <summary>
	/// プロフィール：性格リスト
	/// </summary>
	public static readonly string[] PersonalityList = {
		"明るく活発",
		"甘えん坊",
		"しっかり者",
		"クール"
	};
	/// <summary>
	/// プロフィール：性格「未指定」時のインデックス
	/// </summary>
	public const int PersonalityListDefaultIndex = 0;
	/// <summary>
	/// プロフィール：性格値からインデックスへ変換する際に未定義の場合に返すインデックス
	/// </summary>
	public const int PersonalityListOtherIndex = 0;

	/// <summary>
	/// Returns a fixed store-page address string; nothing is looked up at runtime.
	/// </summary>
	public static string GetStoreUrl()
	{
		return "https://play.google.com/store/apps/details?id=com.tokimekikareshi.app&hl=ja";
	}

	/// <summary>
	/// 反因する文字列を修正する（今の所、絵文字をクリアする）
	/// </summary>
	public static string CorrectText(string text)
	{
		// The first pass only scans. When no surrogate or variation selector is present, the same
		// string instance is returned without allocating. text must not be null, since the foreach
		// would throw.
		foreach (var c in text)
		{
			if (char.IsSurrogate(c) || IsVariationSelector(c))
				return CorrectTextImpl(text);
		}
		return text;
	}

	private static string CorrectTextImpl(string text)
	{
		var correctTextImpl = new StringBuilder(text.Length);
		foreach (var c in text)
		{
			// Each surrogate code unit becomes '?', so a character stored as a pair yields "??".
			// Example: "a" followed by one paired emoji becomes "a??".
			if (char.IsSurrogate(c))
				correctTextImpl.Append('?');
			else if (IsVariationSelector(c))
				continue;
			else
				correctTextImpl.Append(c);
		}
		return correctTextImpl.ToString();
	}

	private static bool IsVariationSelector(char c)
	{
		// Matches the Unicode Variation Selectors block U+FE00–U+FE0F; these are dropped rather
		// than replaced.
		return 0xfe00 <= c && c <= 0xfe0f;
	}

	/// <summary>
	/// 文字列を非表示用に省略化
	/// </summary>
	/// <returns>"..."付きの省略文字列</returns>
	public static string AbridgeText(string src, int maxCount)
	{
		// Length is counted in text elements, so a surrogate pair or combining sequence counts as
		// one.
		var targetCount = new StringInfo(src);
		if (targetCount.LengthInTextElements > maxCount)
		{
			// Keeps maxCount − 1 elements plus the suffix. Example: "abcdef" with maxCount 4 gives
			// "abc...". maxCount must be at least 1 whenever src is longer than it.
			var subject = targetCount.SubstringByTextElements(0, maxCount - 1) + AbridgementSubjectSuffix;
			return subject;
		}
		return src;
	}
	
	/// <summary>
	/// 時間の表示
	/// </summary>
	public static string TimeDisplay(DateTime time)
	{
		var now = DateTime.Now;
		// Compares the calendar day against local now without converting time, so the result
		// depends on time carrying the same clock as DateTime.Now.
		if (now.Year == time.Year && now.DayOfYear == time.DayOfYear) {
			// Today shows hours and minutes, such as "9:05"; any other day shows month/day, such
			// as "3/07".
			return time.ToString("H:mm");
		} else {
			return time.ToString("M/dd");
		}
	}

	/// <summary>
	/// 所持LOVの表示
	/// </summary>
	public static string LOVDisplay(int value)
	{
		// Negative values show as "0", and values above LOVDisplayMax are capped. "N0" inserts the
		// current culture's group separators, for example "1,234,567".
		return Mathf.Clamp(value, 0, VIP.LOVDisplayMax).ToString("N0");
	}

	/// <summary>
	/// 誕生日の表示
	/// </summary>
	public static string BirthdayDisplay(DateTime birthday)
	{
		return birthday.ToString("yyyy年M月d日");
	}

	/// <summary>
	/// リスト上の特定要素からインデックス値を取得
	/// </summary>
	public static int GetIndex(string value, string[] list, int defaultIndex, int otherIndex)
	{
		// Null or empty gives defaultIndex, and a value missing from the list gives otherIndex;
		// matching is exact and case-sensitive. With PrefectureList (48 entries), "" gives 0 and
		// an unknown name gives 47.
		if (string.IsNullOrEmpty(value))
			return defaultIndex;

		int index = Array.IndexOf(list, value);
		if (index < 0)
			return otherIndex;

		return index;
	}

	/// <summary>
	/// ResourcePathからスプライトを取得
	/// </summary>
	public static Sprite GetSprite(this cObjectPoolManager pool, ResourcePath path)
	{
		// Null fields fall back to "NoneAssetBundle" and an empty sprite name before the pool's
		// three-argument GetSprite is called.
		var bundle = path.bundleName ?? "NoneAssetBundle";
		var spriteName = path.spriteName ?? string.Empty;

		return pool.GetSprite(bundle, path.name, spriteName);
	}

	/// <summary>
	/// ResourcePathからスプライトを取得
	/// </summary>
	public static Sprite GetSpriteFromPath(string path)
	{
		// Parses the path string with ResourcePath.Create, then goes through the extension above
		// on the global object pool.
		return cSystem.ObjPoolMgr.GetSprite(ResourcePath.Create(path));
	}

	/// <summary>
	/// アイテムマスタの順番を正規化して返す。
	/// </summary>
	public static IEnumerable<cItemMasterSetting.ItemMaster> SortItem(IEnumerable<cItemMasterSetting.ItemMaster> from)
	{
		// Orders by OrderIndex, breaking ties by ItemId. The query is deferred and runs only when
		// enumerated.
		return from.OrderBy(n => n.OrderIndex).ThenBy(n => n.ItemId);
	}

	/// <summary>
	/// アイテムを取得しても上限に行き届いていないか判定
	/// </summary>
	public static bool CanObtainItem(cItemMasterSetting.ItemMaster item, int count)
	{
		// Example: a stock of 95 plus 4 reaches exactly 99 and passes, while 95 plus 5 fails.
		return cSystem.VIPGameMgr.GetItemStockCount(item.ItemId) + count <= ItemCountMax;
	}

	/// <summary>
	/// LOV(無料)を取得しても上限に行き届いていないか判定
	/// </summary>
	public static bool CanObtainFreeLOV(int count)
	{
		// Only the free balance is checked here; the paid balance has its own cap in
		// CanObtainPayedLOV.
		return cSystem.VIPGameMgr.lovCount.freeCount + count <= FreeLOVMax;
	}

	/// <summary>
	/// LOV(有料)を取得しても上限に行き届いていないか判定
	/// </summary>
	public static bool CanObtainPayedLOV(VIP.IAPProductData product)
	{
		return cSystem.VIPGameMgr.lovCount.payedCount + product.lovCount <= PayedLOVMax;
	}

	/// <summary>
	/// 取得不可能ポップを表示
	/// </summary>
	public static void ShowNotObtainPopup()
	{
		// The current scene is cast with "as"; the dialog texts come from localization keys, not
		// literal strings.
		var popup = cSystem.SceneCtrl.Scene as VIPSceneBase;
		Utils.CreateMessageDialogWithLocalize(popup, "popup_had_many_caption", "popup_had_many_body", "button_ok", null).Open();
	}

	/// <summary>
	/// プロフィール内の性格パラメータを分割
	/// </summary>
	public static string[] ParsePersonality(string src)
	{
		// Splits on commas and trims each part. Example: "a, b ,c" gives ["a","b","c"], and an
		// empty string gives one empty entry. JoinPersonality writes ", " between entries, so the
		// two round-trip.
		var personalities = src.Split(',');
		return personalities.Select(n => n.Trim()).ToArray();
	}

	/// <summary>
	/// プロフィール内の性格パラメータを結合
	/// </summary>
	public static string JoinPersonality(string[] src)
	{
		return string.Join(", ", src);
	}

	/// <summary>
	/// 期間限定デート終了までの残り時間を取る
	/// </summary>
	public static TimeSpan GetDateRemainTime()
	{
		var d = cSystem.VIPGameMgr.GetDateInfo();
		// Remaining time is limitSecond after baseTime minus the time already elapsed, and it goes
		// negative once the limit has passed. Example: limit 3600 s with baseTime 20 minutes ago
		// gives 40 minutes.
		return TimeSpan.FromSeconds(d.limitSecond) - (DateTime.Now - d.baseTime);
	}

	/// <summary>
	/// ホーム用のエントリ
	/// </summary>
	public class HomeEntry
	{
		public int charId;
		public StoredMessage lastMessage;
		public int unreadCount;
	}

	/// <summary>
	/// 恋心WPを持つデータクラス
	/// </summary>
	public class LOVCount
	{
		public int freeCount;
		public int payedCount;

		public int totalCount
		{
			get
			{
				return this.freeCount + this.payedCount;
			}
		}

		/// <summary>
		/// Spends free LOV first and takes any shortfall from paid. Example: free 3, paid 10,
		/// spending 5 leaves free 0 and paid 8. If the total is below value, nothing changes and
		/// nothing signals the failure.
		/// </summary>
		public void ReduceLOV(int value)
		{
			if (this.totalCount >= value) {
				this.freeCount -= value;
				if (this.freeCount < 0) {
					this.payedCount += this.freeCount;
					this.freeCount = 0;
				}
			}
		}
	}

	/// <summary>
	/// プロフィールを持つデータクラス
	/// </summary>
	public class PlayerProfile
	{
		public string name = string.Empty;
		public DateTime birthday = new DateTime(1980, 1, 1);
		public string birthdayMask = string.Empty;
		public string prefecture = string.Empty;
		public string favoriteFood = string.Empty;
		public string hobby = string.Empty;
		public string favoriteColor = string.Empty;
		public string typeOfPreference = string.Empty;
		public string personality = string.Empty;

		/// <summary>
		/// Compares every field. This is an overload, not an override of object.Equals, so == and
		/// hash-based collections still use reference identity. p must not be null.
		/// </summary>
		public bool Equals(VIP.PlayerProfile p)
		{
			return this.name == p.name
				&& this.birthday == p.birthday
				&& this.birthdayMask == p.birthdayMask
				&& this.prefecture == p.prefecture
				&& this.favoriteFood == p.favoriteFood
				&& this.hobby == p.hobby
				&& this.favoriteColor == p.favoriteColor
				&& this.typeOfPreference == p.typeOfPreference
				&& this.personality == p.personality;
		}
	}

	/// <summary>
	/// アプリ内課金アイテム情報
	/// </summary>
	public class IAPProductData
	{
		public string productId;
		public string name;
		public string price;
		public int lovCount;
	}

	/// <summary>
	/// アイテム所持数情報
	/// </summary>
	public class ItemStock
	{
		public int itemId;
		public int count;
	}

	/// <summary>
	/// 期間限定でのみのデート情報
	/// </summary>
	public class DateInfo
	{
		public int state;
		public int inviteType;
		public DateTime baseTime;
		public int limitSecond;
	}

	/// <summary>
	/// ゲームデータが更新されたことの要因
	/// </summary>
	public enum GameUpdatedReason
	{
		GameData	= 0,	// ゲームデータ
		Other,				// その他
	}

	/// <summary>
	/// 省略時に末尾へ付与する文字列
	/// </summary>
	private const string AbridgementSubjectSuffix = "...";
}
