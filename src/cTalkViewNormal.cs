/*
 * Shows the normal chat as a scrolling list, with one pane created from a prefab per message under
 * the ScrollRect content and kept ordered by sourceTime. Panes are stacked by hand: the content
 * grows by each new pane's height, and anchored y values run downward from 0 as negative offsets.
 * Each frame, Update keeps the view's bottom edge above the keyboard or pushed elements, fires
 * onRequestOld once when the content is pulled down past its top, and trims the list once it grows
 * long. SaveScrollPosition and RestoreScrollPosition keep the same distance from the content's
 * bottom, so panes added above do not shift what is on screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// トークビュー(ノーマル）
/// </summary>
[DisallowMultipleComponent]
public class cTalkViewNormal : cTalkViewBase
{
	/// <summary>
	/// 古いメッセージをリクエストする
	/// </summary>
	public UnityEvent onRequestOld;

	[SerializeField]
	private GameObject	playerTalkPrefab;
	[SerializeField]
	private GameObject	characterTalkPrefab;

	private	ScrollRect	scrollRect;
	private	Sprite		face;
	
	/// <summary>
	/// Latch so onRequestOld fires once per pull; it is cleared only after content y rises back
	/// above -10.
	/// </summary>
	private bool firedRequestOld = false;
	private float savedScrollPosition;

	/// <summary>
	/// Bottom offset changes smaller than this are ignored, so tiny float differences don't restart
	/// the scroll reset every frame.
	/// </summary>
	private const float PositionEpsilon = 0.1f;
	private const float AutoScrollSpeedTime = 0.3f;
	private const float RequestOldJudgeY = -10f;

	// 一定数以上になると古いデータを捨てる
	const int CompactLimitCount = 60;
	/// <summary>
	/// Once there are more than 60 children, all but the last 30 in sibling order are destroyed.
	/// </summary>
	const int CompactShrinkCount = 30;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// 初期化
	/// </summary>	
	public override void Init()
	{
		base.Init();
		
		scrollRect = GetComponent<ScrollRect>();
		
		this.firedRequestOld = false;
		
		cCharMasterSetting.CharMaster chara = cSystem.VIPGameMgr.GetCharacterData( cSystem.VIPSystemMgr.talkCharId );
		if( chara != null ) {
			// If no character data is found, face stays unset for character panes.
			this.face = VIP.GetSprite( cSystem.ObjPoolMgr, ResourcePath.Create( chara.TalkIconPath ) );
		}
		
		isAllSet = true;	// 表情はデータを設定し終わるまで更新しない
	}
	
	protected override void Update()
	{
		base.Update();

		UpdateBottom();
		
		float y = scrollRect.content.anchoredPosition.y;
		if (!this.firedRequestOld) {
			// Content y below -10 means the list has been pulled down past its top edge.
			if (y < cTalkViewNormal.RequestOldJudgeY) {
				this.onRequestOld.Invoke();
				this.firedRequestOld = true;
			}
		} else {
			if (y > cTalkViewNormal.RequestOldJudgeY) {
				this.firedRequestOld = false;
			}
		}
		
		this.Compaction();
	}

	/// <summary>
	/// 下端位置を更新
	/// </summary>
	private void UpdateBottom()
	{
		// Uses the higher of the push height and the bottom recorded by Init: a 400 keyboard over
		// a base of 120 gives 400, and no keyboard gives 120.
		float current = Mathf.Max( GetPushedY(), baseBottom );

		RectTransform rt = Utils.GetRectTransform( scrollRect );
		if( Mathf.Abs( current - rt.offsetMin.y ) < PositionEpsilon ) {
			return;
		}

		rt.offsetMin = new Vector2( rt.offsetMin.x, current );

		// The snap to the bottom waits a frame for the resized view; coroutines can't start on an
		// inactive object, so then no snap happens.
		if( gameObject.activeInHierarchy ) {
			StartCoroutine(
				Utils.DelayForNextFrame( () => {
					scrollRect.verticalNormalizedPosition = 0;
				} )
			);
		}
	}

	/// <summary>
	/// メッセージ追加
	/// </summary>
	public override void AddMessage( StoredMessage message, int token )
	{
		// デート系の形式は動作しない
		if( message.mode == 2 ) {
			return;
		}
		// 同一判定
		if( HasMessage( message, token ) ) {
			return;
		}

		// トークペインインスタンスを生成
		cTalkPane pane = Utils.InstantiateWithParent( GetPrefab(message.speaker), scrollRect.content.transform ).GetComponent<cTalkPane>();

		// pane にメッセージを設定する
		SetMessageToPane( pane, message, token );

		// 相手側
		if( message.speaker == StoredMessage.Speaker.Character ) {
			pane.SetFace( face );
		}

		// ページが確保済みの時は、確保済みの位置でメッセージを追加
		MoveToJustOnAddMessage( pane );
	}

	/// <summary>
	/// 最下端までスクロール
	/// </summary>
	public override void ScrollToLast( bool fast )
	{
		if( gameObject.activeInHierarchy ) {
			// Fast scrolling uses a duration of 0; either way, the scroll starts a frame later.
			float time = fast ? 0f : AutoScrollSpeedTime;
			StartCoroutine(
					Utils.DelayForNextFrame( () =>
					StartCoroutine( Utils.VerticalScrollTo( scrollRect, 0f, time ) )
					)
			);
		} else {
			// An inactive object can't run coroutines, so the position is set at once.
			scrollRect.verticalNormalizedPosition = 0f;
		}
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

		// トークンを使用して該当ペインを検索する
		cTalkPane pane = Utils.FindChildWithComponent<cTalkPane>( scrollRect.content.transform, (cTalkPane n) => n.token == token );
		if( pane != null ) {
			// 送信時にペインを更新する
			UpdateMessageOnSend( pane, message );
		}
	}

	/// <summary>
	/// 最古のメッセージのIDを取得
	/// </summary>
	public override long GetOldestMessageId()
	{
		// 最古のメッセージを検索する
		cTalkPane pane = Utils.FindChildWithComponent<cTalkPane>( scrollRect.content.transform, (cTalkPane n) => true );
		if( pane != null ) {
			return pane.messageId;
		}
		return -1L;
	}

	/// <summary>
	/// 喋り手に対応したプレファブを取得
	/// </summary>
	private GameObject GetPrefab( StoredMessage.Speaker speaker )
	{
		if( speaker == StoredMessage.Speaker.Player ) {
			return playerTalkPrefab;
		} else {
			return characterTalkPrefab;
		}
	}

	/// <summary>
	/// メッセージを既に保有しているか
	/// </summary>
	private bool HasMessage( StoredMessage message, int token )
	{
		cTalkPane pane = Utils.FindChildWithComponent<cTalkPane>( scrollRect.content.transform,
				(cTalkPane n) =>
				((message.messageId != -1L) && (message.messageId == n.messageId)) ||
				((token != -1) && (token == n.token))
		);

		return (pane != null);
	}

	/// <summary>
	/// ちょうどいいところにメッセージを挿入する
	/// </summary>
	private void MoveToJustOnAddMessage( cTalkPane pane )
	{
		RectTransform rt = pane.transform as RectTransform;
		RectTransform content = scrollRect.content.transform as RectTransform;
		// The content height grows by the new pane's height before anything is placed.
		content.SetSizeDeltaY( content.rect.height + rt.rect.height );

		int jotIndex = 0;
		// Scans back from the child before the new pane, which is last, for a pane with sourceTime
		// at or below the new one; equal times keep arrival order. Example: times 10, 20, 30 with
		// a new 25 stop at 20, so jotIndex is 2.
		for( int index = content.childCount - 2; index >= 0; index-- ) {
			cTalkPane that = content.GetChild( index ).GetComponent<cTalkPane>();
			if( (that == null) || (pane.sourceTime >= that.sourceTime) ) {
				jotIndex = index + 1;
				break;
			}
		}

		float y = 0f;
		if( jotIndex > 0 ) {
			RectTransform prev = content.GetChild( jotIndex - 1 ) as RectTransform;
			// The new pane sits right below its predecessor: previous y -100 with height 50 gives
			// -150.
			y = prev.anchoredPosition.y - prev.rect.height;
		}

		rt.SetAnchoredPositionY( y );

		rt.SetSiblingIndex( jotIndex );

		y -= rt.rect.height;
		// Every later child is restacked below the inserted pane.
		for( int index = jotIndex + 1; index < content.childCount; index++ ) {
			RectTransform that = content.GetChild( index ).transform as RectTransform;
			if( that != null ) {

				that.SetAnchoredPositionY( y );
				y -= that.rect.height;
			}
		}
	}

	/// <summary>
	/// 圧縮
	/// </summary>
	private void Compaction()
	{
		int n = scrollRect.content.childCount;
		if( n <= CompactLimitCount ) {
			return;
		}

		// Trims only while scrolled to the bottom, so the list doesn't change under someone
		// reading older messages.
		if( scrollRect.verticalNormalizedPosition > 0.01f ) {
			return;
		}

		float y = 0f;
		for( int index = 0; index < n; index++ ) {
			Transform transform = scrollRect.content.GetChild( index );
			// Example: with 65 children, indices 0 to 34 are destroyed and 35 to 64 are restacked
			// from y 0.
			if( index < n - CompactShrinkCount ) {
				// 削除
				Destroy( transform.gameObject );
			} else {
				RectTransform rt = transform as RectTransform;
				rt.SetAnchoredPositionY( -y );
				y += rt.rect.height;
			}
		}

		scrollRect.content.SetSizeDeltaY( y );
		
		scrollRect.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// スクロール位置を保存
	/// </summary>
	public override void SaveScrollPosition()
	{
		RectTransform content = scrollRect.content.transform as RectTransform;
		// The distance from the viewport top to the content's bottom edge.
		savedScrollPosition = content.rect.height - content.anchoredPosition.y;
	}

	/// <summary>
	/// スクロール位置を復元
	/// </summary>
	public override void RestoreScrollPosition()
	{
		float saved = this.savedScrollPosition;
		float totalHeight = (scrollRect.content.transform as RectTransform).rect.height;
		// Despite its name, this holds the viewport height.
		float width = Utils.GetRectTransform(scrollRect).rect.height;
		
		StartCoroutine(
			Utils.DelayForFrame(2, () => {
				scrollRect.verticalNormalizedPosition =
					Mathf.Clamp( 1f - (totalHeight - saved) / (totalHeight - width), 0f, 1f );
			})
		);
	}
}
