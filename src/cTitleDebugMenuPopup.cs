/*
 * Debug actions on the title screen that delete stored data, each behind a yes/no dialog. One
 * removes unresolved receipts. One removes all preferences and the database. The last also removes
 * the account backup. Both full resets then reload game data.
 */
using UnityEngine;

/// <summary>
/// タイトルデバッグメニュー
/// </summary>
public class cTitleDebugMenuPopup : cMonoBehaviourEx
{
	/// <summary>
	/// レシートをリセット
	/// </summary>
	public void ResetReceipt()
	{
		CommonResource.PlayClick();

		ShowConfirmDialog( "未解決のレシートを削除します。よろしいですか？", () => {
			cSystem.PrefMgr.ResetReceiptFile();
		}
		);
	}

	/// <summary>
	/// コンフィグリセット
	/// </summary>
	public void ResetAll()
	{
		CommonResource.PlayClick();

		ShowConfirmDialog( "全てのデータをリセットします。よろしいですか？", () => {
			// Initialize runs after the deletions so it reloads from the cleared state.
			cSystem.PrefMgr.ResetAllPreferenceFile();
			DatabaseService.DeleteDatabaseFile();
			// ゲーム内データを再度ロードし直す
			cSystem.VIPGameMgr.Initialize();
		}
		);
	}

	/// <summary>
	/// アカウントバックアップも含めてリセット
	/// </summary>
	public void ResetAllWithBackup()
	{
		CommonResource.PlayClick();

		ShowConfirmDialog( "アカウントバックアップも含めて全てのデータをリセットします。よろしいですか？", () => {
			cSystem.PrefMgr.ResetAllPreferenceFile();
			DatabaseService.DeleteDatabaseFile();
			AccountKeeper.RemoveBackup();
			// ゲーム内データを再度ロードし直す
			cSystem.VIPGameMgr.Initialize();
		}
		);
	}

	/// <summary>
	/// 同意ダイアログを表示する
	/// </summary>
	private void ShowConfirmDialog( string message, System.Action block )
	{
		cPopup popup = Utils.CreateCommonDialog( cSystem.SceneCtrl.Scene );

		Utils.UseMessage( popup, message, false );

		// The action runs only from the yes button; no action is attached to the no button here.
		Utils.UsePositiveButton( popup, "button_yes", () => {
			block();
		}, true );

		Utils.UseNegativeButton( popup, "button_no" );
		
		popup.Open();
	}
}
