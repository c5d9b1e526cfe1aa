using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// トークビュー：基底クラス
/// </summary>
public class cTalkViewBase : cMonoBehaviourEx
{
	/// <summary>
	/// ベース下端
	/// </summary>
	protected float baseBottom { get; private set; }

	/// <summary>
	/// 表情の設定が完了しているか
	/// </summary>
	public bool isAllSet { get; protected set; }

	/// <summary>
	/// SC座標 スケール
	/// </summary>
	private float scScale;

	/// <summary>
	/// 引き上げ判定に使う要素
	/// </summary>
	[SerializeField]
	private RectTransform[] PushedTransforms;

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Init()
	{
		// SC座標のスケールを保持
		scScale = 1f / GetComponentInParent<Canvas>().scaleFactor;
		// ベースの下端保持
		baseBottom = Utils.GetRectTransform( this ).offsetMin.y;
	}

	/// <summary>
	/// メッセージ追加
	/// </summary>
	public virtual void AddMessage( StoredMessage message, int token = -1 )
	{
	}

	/// <summary>
	/// 最下端までスクロール
	/// </summary>
	public virtual void ScrollToLast( bool fast = false )
	{
	}

	/// <summary>
	/// メッセージ送信完了
	/// </summary>
	public virtual void OnSentMessage( StoredMessage message, int token )
	{
	}

	/// <summary>
	/// 最古のメッセージのIDを取得
	/// </summary>
	public virtual long GetOldestMessageId()
	{
		// The base view holds no messages, so it always reports 0.
		return 0L;
	}

	/// <summary>
	/// pane にメッセージを設定する
	/// </summary>
	protected static void SetMessageToPane( cTalkPane pane, StoredMessage message, int token )
	{
		// The token marks a message still being sent; it is replaced with -1 once the server
		// confirms the send.
		pane.messageId = message.messageId;
		pane.token	= token;

		switch( message.type ) {
		case StoredMessage.Type.Text:
			pane.SetText( message.body );
			break;
		case StoredMessage.Type.Stamp:
			cStampMasterSetting.StampMaster param = cSystem.VIPGameMgr.GetStampData( message.stampId );
			// Stamps use a different image for the player side and the character side.
			string path = (message.speaker == StoredMessage.Speaker.Player)? param.FilePath: param.FilePathOfChar;
			pane.SetSprite( VIP.GetSpriteFromPath( path ) );
			break;
			
		// Types not listed here leave the pane without text or sprite, but still get a time.
		case StoredMessage.Type.Present:
			cItemMasterSetting.ItemMaster item = cSystem.VIPGameMgr.GetItemData( message.presentItemId );
			pane.SetSprite( VIP.GetSpriteFromPath( item.IconPath ) );
			break;
		}

		// メッセージ時刻
		pane.SetTime( message.date, (message.status == StoredMessage.Status.Sending) );
	}

	/// <summary>
	/// 送信時にペインを更新する
	/// </summary>
	protected static void UpdateMessageOnSend( cTalkPane pane, StoredMessage message )
	{
		// トークンを取り消し
		pane.token = -1;
		// メッセージID
		pane.messageId = message.messageId;
		// メッセージ時刻
		pane.SetTime( message.date, false );
	}

	/// <summary>
	/// 引き上げ用の位置を取得
	/// </summary>
	protected float GetPushedY()
	{
		// The keyboard height is in screen pixels; scScale converts it to canvas units, e.g. 600
		// px at scale factor 2 gives 300.
		float y = Utils.GetVirtualKeyboardHeight() * scScale;
		if( PushedTransforms != null ) {
			foreach( RectTransform rt in PushedTransforms ) {
				// Only active elements count, and the largest top edge wins over the keyboard
				// height.
				if( rt.gameObject.activeInHierarchy ) {
					float temp = rt.offsetMax.y;
					if( temp > y ) {
						y = temp;
					}
				}
			}
		}
		return y;
	}

	/// <summary>
	/// スクロール位置を保存
	/// </summary>
	public virtual void SaveScrollPosition()
	{
		// 何もしない
	}

	/// <summary>
	/// スクロール位置を復元
	/// </summary>
	public virtual void RestoreScrollPosition()
	{
		// 何もしない
	}
}
