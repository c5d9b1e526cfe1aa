/*
 * Shows a date-mode conversation as two fixed panes, one holding the player's latest message and
 * one the character's, each cleared and refilled when a mode-2 message arrives. Init records the
 * panes' resting heights. Each frame, Update lifts both panes toward the top while GetPushedY
 * reports a keyboard or pushed element, and puts them back once it clears. A sent message finds
 * its pane again through the token that AddMessage stored on it.
 */
using UnityEngine;

/// <summary>
/// トークビュー(デート系)
/// </summary>
public class cTalkViewDate : cTalkViewBase
{
	[SerializeField]
	private cTalkPane playerPane;
	[SerializeField]
	private cTalkPane characterPane;

	private float playerBaseY;
	private float characterBaseY;
	/// <summary>
	/// Last covered state seen by Update, so the panes are moved only when it changes, not every
	/// frame.
	/// </summary>
	private bool covered;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init()
	{
		base.Init();

		playerBaseY = Utils.GetRectTransform( playerPane ).anchoredPosition.y;
		characterBaseY = Utils.GetRectTransform( characterPane ).anchoredPosition3D.y;

		covered = false;

		isAllSet = true;	// 表情はデータを設定し終わるまで更新しない
	}

	public void OnEnable()
	{
		cExtensions.SafeSetActivate( playerPane, false );
		playerPane.Clear();
		cExtensions.SafeSetActivate( characterPane, false );
		characterPane.IsDataSet();
	}

	protected override void Update()
	{
		base.Update();

		// Any positive push height counts as covered; its size does not affect where the panes go.
		bool covered = (GetPushedY() > 0f);
		if( covered != this.covered ) {
			this.covered = covered;
			if( covered ) {
				float height   = Utils.GetRectTransform( this ).rect.height;
				// Example: view height 1000 and player pane height 200 give an anchored y of 1000
				// - 200 - 330 = 470.
				float htPlayer = height - Utils.GetRectTransform( playerPane ).rect.height - 330f;
				float htChara  = height - Utils.GetRectTransform( characterPane ).rect.height;
				Utils.GetRectTransform( playerPane   ).SetAnchoredPositionY( htPlayer );
				Utils.GetRectTransform( characterPane ).SetAnchoredPositionY( htChara );
			} else {
				Utils.GetRectTransform( playerPane ).SetAnchoredPositionY( playerBaseY );
				Utils.GetRectTransform( characterPane ).SetAnchoredPositionY( characterBaseY );
			}
		}
	}

	/// <summary>
	/// メッセージ追加
	/// </summary>
	public override void AddMessage( StoredMessage message, int token )
	{
		// デート系の形式以外は動作しない
		if( message.mode != 2 ) {
			return;
		}

		cTalkPane pane = GetPaneBySpeaker( message.speaker );
		cExtensions.SafeSetActivate( pane, true );
		pane.Clear();

		// pane にメッセージを設定する
		SetMessageToPane( pane, message, token );
	}
	
	/// <summary>
	/// メッセージ送信完了
	/// </summary>
	public override void OnSentMessage( StoredMessage message, int token )
	{
		if( token == -1 ) {
			Log.Error( "invalid token" );
			return;
		}

		// Only a pane still holding this token is updated; UpdateMessageOnSend sets it to -1, so a
		// repeated call finds nothing.
		cTalkPane pane = GetPaneByToken( token );
		if( pane != null ) {
			// 送信時にペインを更新する
			UpdateMessageOnSend( pane, message );
		}
	}

	private cTalkPane GetPaneBySpeaker( StoredMessage.Speaker speaker )
	{
		if( speaker == StoredMessage.Speaker.Player ) {
			return playerPane;
		} else {
			return characterPane;
		}
	}
	
	private cTalkPane GetPaneByToken( int token )
	{
		// The player pane is checked first and wins if both panes hold the same token.
		if( playerPane.token == token ) {
			return playerPane;
		}
		if( characterPane.token == token ) {
			return characterPane;
		}
		return null;
	}
}
