/*
 * Takes an account transfer code, posts it to the server and, on success, replaces local account
 * data with the member the server returns. OnOpenPopup resets the input state. OnSubmit highlights
 * the field for an empty code and otherwise starts the request. The response arrives through
 * Notify, which on success wipes local data, writes the new member id and key, and switches to the
 * result pane. A false status shows badText instead, and network errors are passed on to the
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// アカウント引き継ぎポップアップ
/// </summary>
public class cTransferMemberPopup : cMonoBehaviourEx, cPopupCustom.IOnOpenPopup, IEventSystemHandler
{
	/// <summary>
	/// 入力状態ペイン
	/// </summary>
	public GameObject inputPane;
	/// <summary>
	/// 送信結果状態ペイン
	/// </summary>
	public GameObject resultPane;

	/// <summary>
	/// コード入力フォーム
	/// </summary>
	public InputField codeInput;

	/// <summary>
	/// 失敗メッセージテキスト
	/// </summary>
	public cText badText;

	/// <summary>
	/// ポップアップが開いた
	/// </summary>
	public void OnOpenPopup()
	{
		cExtensions.SafeSetActivate( inputPane, true );
		cExtensions.SafeSetActivate( resultPane, false );
		cExtensions.SafeSetActivate( badText, false );

		CommonStyle.SetAttensionMode( codeInput, false );
		codeInput.text = string.Empty;
	}

	/// <summary>
	/// 送信
	/// </summary>
	public void OnSubmit()
	{
		CommonResource.PlayClick();

		string code = codeInput.text;

		bool ok = true;

		if( !IsCodeOk( code ) ) {
			ok = false;
			CommonStyle.SetAttensionMode( codeInput, true );
		}

		if( ok ) {
			StartContactUsRequest( code );
		}
	}

	/// <summary>
	/// 送信結果確認後にとじる
	/// </summary>
	public void OnFinish()
	{
		CommonResource.PlayClick();

		GetComponent<cPopupCustom>().Close();
	}

	/// <summary>
	/// コードが正常か
	/// </summary>
	private bool IsCodeOk( string code )
	{
		// Only null or empty is rejected; anything else is left for the server to judge.
		return !string.IsNullOrEmpty( code );
	}

	/// <summary>
	/// 送信
	/// </summary>
	private void StartContactUsRequest( string code )
	{
		VIPNetworkAPI.TransferMember api = new VIPNetworkAPI.TransferMember();
		api.transferCode = code;

		cSystem.VIPServerMgr.Post( this, api, cVIPServerConnectManager.AutoIndicator.Full,
				true, false );
	}

	/// <summary>
	/// 通知
	/// </summary>
	public override bool Notify( cMonoBehaviourEx subject )
	{
		// 通信完了後にレスポンスを処理する
		VIPNetworkHelper.EachConnectFinishSubject( subject, (List<VIPNetworkAPI.APIObject> responses) => {
			// 結果
			VIPNetworkAPI.ResTransferMember res = VIPNetworkHelper.GetAPI<VIPNetworkAPI.ResTransferMember>( responses );
			// With no transfer response, this block does nothing; error handling comes from
			// SendToSceneOnNetworkError below.
			if( res != null ) {
				// 処理成功時
				if( res.status ) {
					// 端末内にキーとなるデータがあるが、一時的に削除してゲームを再スタート
					cSystem.PrefMgr.ResetAllPreferenceFile();
					DatabaseService.DeleteDatabaseFile();
					AccountKeeper.RemoveBackup();
					cSystem.VIPGameMgr.Initialize();

					// ゲーム内データを上書き
					Utils.SaveAccountTransaction( (cPreferenceManager.cSaveDataInfo saveData, cPreferenceManager.cAccountDataInfo accountData)=> {

						accountData.MemberId = res.memberId;
						accountData.MemberRandKey = res.randKey;

						saveData.FirstStep = cVIPPrologue.eFirstStep.Finished;

					}, true );

					AccountKeeper.KeepAccount();

					// 表示ペインを切り替える
					cExtensions.SafeSetActivate( inputPane, false );
					cExtensions.SafeSetActivate( resultPane, true );
				} else {
					// 失敗メッセージを表示
					cExtensions.SafeSetActivate( badText, true );
				}
			}
		} );

		// 通信エラーならダイアログを表示
		Utils.SendToSceneOnNetworkError( subject );

		// 基底実行
		return base.Notify( subject );
	}
}
