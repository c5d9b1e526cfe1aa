/*
 * Tracks and advances the prologue through three script variables held by cSystem.VIPGameMgr: a
 * contact step (eContactStep), the LOV spent toward the next unlock, and an unlock date stored as
 * a string. Home, talk, tutorial and adventure events call in. Each reads the step and either
 * starts a scenario script, runs a tutorial stage, or moves the step forward via SetVarOfEOA.
 * SetVarOfEOA never moves the step backward and always clears the unlock date.
 * UpdateNextUnlockDate then rebuilds that date once enough LOV has been spent for the next
 * character's master condition.
 */
using System;
using UnityEngine;

/// <summary>
/// プロローグのアドベンチャー制御
/// </summary>

public class cVIPPrologue
{
	/// <summary>
	/// プロローグのシナリオファイルのパス
	/// </summary>
	public const string PrologueScriptPath = "prologue:prologue.vipscript.bytes";

	/// <summary>
	/// プロローグ終了後でチュートリアルラストのシナリオファイルのパス
	/// </summary>
	private const string FinishScriptPath = "prologue:prologue_finish.vipscript.bytes";

	/// <summary>
	/// 浅倉彩花のシナリオファイルのパス
	/// </summary>
	private const string AsakuraScriptPath = "prologue:prologue_asakura.vipscript.bytes";

	/// <summary>
	/// 望月りんねのシナリオファイルのパス
	/// </summary>
	private const string MochizukiScriptPath = "prologue:prologue_mochizuki.vipscript.bytes";

	/// <summary>
	/// 芹沢ゆりあのシナリオファイルのパス
	/// </summary>
	private const string SeraScriptPath = "prologue:prologue_sera.vipscript.bytes";

	/// <summary>
	/// 想桜すみれのシナリオファイルのパス
	/// </summary>
	private const string OusakaScriptPath = "prologue:prologue_ousaka.vipscript.bytes";

	/// <summary>
	/// 園崎るるのシナリオファイルのパス
	/// </summary>
	private const string SonozakiScriptPath = "prologue:prologue_sonozaki.vipscript.bytes";

	// VarEntryの変数名
	private const string ContactStepVarName = "@contactStep";
	private const string CSUsedLovVarName = "@csUsedLov";
	private const string CSUnlockDateVarName = "@csUnlockDate";

	// 各キャラ最初のメッセージ・スタンプ送信で解放とするLOV
	private const int TutorialAfterTalkUnlockUsedLov = 1;

	// キャラID
	private const int CID_Sonozaki = 1;	// 園崎るる
	private const int CID_Asakura = 2;	// 浅倉彩花
	private const int CID_Mochizuki = 3;	// 望月りんね
	private const int CID_Sera = 4;		// 芹沢ゆりあ
	private const int CID_Ousaka = 5;	// 想桜すみれ

	/// <summary>
	/// プロローグの留守電で起動
	/// </summary>
	public static bool OnStartHome(cHomeTutorial homeTutorial)
	{
		// Returns true only when it has started an adventure script. Running a home tutorial
		// stage, or waiting for an unlock, returns false.
		var step = (eContactStep) GetIntVar(ContactStepVarName);
		if (step >= eContactStep.Finished) {
			return false;
		}
		// Computed first, so an unlock date due from LOV already spent exists before
		// IsPastUnlockDate is checked below.
		UpdateNextUnlockDate();
		var systemMgr = cSystem.VIPSystemMgr;
		if (step < eContactStep.CompleteAsakura) {			// プロローグ最初の留守電
			systemMgr.StartAdventure(AsakuraScriptPath);
			systemMgr.talkCharId = CID_Asakura;
			return true;
		}
		if (step < eContactStep.CompleteTutorialBeforeTalk) {	// 浅倉の次のリアクション
			homeTutorial.RunBeforeTalk();
			return false;
		}
		if (step < eContactStep.CompleteTutorialAfterTalk) {	// トーク画面でのチュートリアルの次
			homeTutorial.RunAfterTalk();
			return false;
		}
		if (step < eContactStep.CompleteMochizuki) {		// 最後の留守電
			systemMgr.StartAdventure(MochizukiScriptPath);
			systemMgr.talkCharId = CID_Mochizuki;
			return true;
		}
		// The last three characters share an else-if chain. When the unlock date has not arrived,
		// the method falls through to false. Example: step 40, unlock at 21:00 today, now 20:00
		// gives false.
		if (step < eContactStep.CompleteSera) {				// ここから芹沢・想桜・園崎の解放待ち
			if (IsPastUnlockDate()) {
				systemMgr.StartAdventure(SeraScriptPath);
				systemMgr.talkCharId = CID_Sera;
				return true;
			}
		}
		else if (step < eContactStep.CompleteOusaka) {
			if (IsPastUnlockDate()) {
				systemMgr.StartAdventure(OusakaScriptPath);
				systemMgr.talkCharId = CID_Ousaka;
				return true;
			}
		}
		else if (step < eContactStep.CompleteSonozaki) {
			if (IsPastUnlockDate()) {
				systemMgr.StartAdventure(SonozakiScriptPath);
				systemMgr.talkCharId = CID_Sonozaki;
				return true;
			}
		}
		else if (step < eContactStep.Finished) {			// 園崎の次のリアクション
			systemMgr.StartAdventure(FinishScriptPath);
			return true;
		}
		return false;
	}

	/// <summary>
	/// 現在が解放日を過ぎ続けているか判定する
	/// </summary>
	private static bool IsPastUnlockDate()
	{
		// No stored date counts as not yet unlocked.
		var unlockDate = GetDateTimeVar(CSUnlockDateVarName);
		return unlockDate.HasValue && DateTime.Now >= unlockDate.Value;
	}

	/// <summary>
	/// ホームチュートリアルが終わったとき
	/// </summary>
	public static void OnEndOfHomeTutorial()
	{
		// Below step 20, this moves to the talk screen with CID_Asakura, provided the current
		// scene is a live cSceneHome. Between 20 and 30, it advances to 30 and keeps the used LOV.
		// It then posts the updated variables when there are any and starts the
		// MochizukiScriptPath scenario.
		var step = (eContactStep) GetIntVar(ContactStepVarName);
		if (step < eContactStep.CompleteTutorialBeforeTalk) {	// 浅倉の次の留守電終了後 -> トーク画
			// 検索画面→浅倉とのトーク画面に移動
			var scene = cSystem.SceneCtrl.Scene as cSceneHome;
			if (scene) {
				scene.StartTalk(CID_Asakura);
			}
		}
		else if (step < eContactStep.CompleteTutorialAfterTalk) {	// トーク画面最初の終了後->最後の留守電
			SetVarOfEOA(eContactStep.CompleteTutorialAfterTalk, true);
			// 最後の留守電起動
			var param = VIPNetworkHelper.CreateUpdateVariables();
			if (param != null) {
				cSystem.VIPServerMgr.Post(null, param, cVIPServerConnectManager.AutoIndicator.None, true, true);
			}
			var systemMgr = cSystem.VIPSystemMgr;
			systemMgr.StartAdventure(MochizukiScriptPath);
			systemMgr.talkCharId = CID_Mochizuki;
		}
	}

	/// <summary>
	/// アドベンチャー終了時
	/// </summary>
	public static void OnEndOfAdventure()
	{
		// Maps the scenario that just ended to its completion step. A path not listed leaves the
		// step alone but still reaches the unlock-date update.
		switch (cSystem.VIPSystemMgr.adventureSetting.scriptPath) {
			case AsakuraScriptPath:
				SetVarOfEOA(eContactStep.CompleteAsakura);	// 浅倉の次のリアクション
				break;
			case MochizukiScriptPath:
				// Used LOV is kept here, so LOV spent before this point still counts toward the
				// first later unlock condition.
				SetVarOfEOA(eContactStep.CompleteMochizuki, true);
				break;
			case SeraScriptPath:
				SetVarOfEOA(eContactStep.CompleteSera);
				break;
			case OusakaScriptPath:
				SetVarOfEOA(eContactStep.CompleteOusaka);
				break;
			case SonozakiScriptPath:
				SetVarOfEOA(eContactStep.CompleteSonozaki); // 園崎の次のリアクション
				break;
			case FinishScriptPath:
				SetVarOfEOA(eContactStep.Finished);
				cVIPFoxManager.OnFirst();
				break;
		}
		// SetVarOfEOA has just cleared the unlock date, so this may compute the date for the next
		// character at once.
		UpdateNextUnlockDate();
	}

	/// <summary>
	/// The step only moves forward. Example: current 50 with step 40 leaves 50, yet still resets
	/// used LOV unless ignoreUsedLov is set and always clears the unlock date.
	/// </summary>
	private static void SetVarOfEOA(eContactStep step, bool ignoreUsedLov = false)
	{
		var curr = (eContactStep) GetIntVar(ContactStepVarName);
		if (step > curr) {
			SetIntVar(ContactStepVarName, (int) step);
		}
		if (!ignoreUsedLov) {
			SetIntVar(CSUsedLovVarName, 0);
		}
		SetDateTimeVar(CSUnlockDateVarName, null);
	}

	/// <summary>
	/// トーク開始時
	/// </summary>
	public static void OnStartTalk(cTalkTutorial talkTutorial)
	{
		var step = (eContactStep) GetIntVar(ContactStepVarName);
		if (step < eContactStep.CompleteTutorialBeforeTalk) {
			talkTutorial.RunBeforeTalk();
		}
	}

	/// <summary>
	/// トークでテキストを送信、もしくはスタンプを送信したとき
	/// </summary>
	public static void OnSentMessageOrStamp(int usedLov)
	{
		// Once Finished, spending is no longer recorded.
		var progess = (eContactStep) GetIntVar(ContactStepVarName);
		if (progess >= eContactStep.Finished) {
			return;
		}

		// The total is stored before UpdateNextUnlockDate runs, so this message's LOV already
		// counts toward the condition.
		var sumUsedLov = GetIntVar(CSUsedLovVarName) + usedLov;
		SetIntVar(CSUsedLovVarName, sumUsedLov);		// 消費LOV更新
		UpdateNextUnlockDate();							// メッセージ解放日更新

		// プロローグ最初のトーク終了後は、門前払い
		if (progess < eContactStep.CompleteTutorialBeforeTalk
		&&  sumUsedLov >= TutorialAfterTalkUnlockUsedLov) {
			SetVarOfEOA(eContactStep.CompleteTutorialBeforeTalk, true);
			// トークシーン戻り→浅倉トーク前というシチュエーションになる
			var scene = cSystem.SceneCtrl.Scene as cSceneTalk;
			scene.TransitionFSM("BACK");
		}
	}

	/// <summary>
	/// 指定キャラと会話可能かどうか
	/// </summary>
	public static bool IsContactableChar(int charId)
	{
		// A character is contactable once its completion step has been reached. Any other id logs
		// an error and returns false.
		var curr = (eContactStep) GetIntVar(ContactStepVarName);
		switch (charId) {
			case CID_Sonozaki:	return curr >= eContactStep.CompleteSonozaki;
			case CID_Asakura:	return curr >= eContactStep.CompleteAsakura;
			case CID_Mochizuki:	return curr >= eContactStep.CompleteMochizuki;
			case CID_Sera:		return curr >= eContactStep.CompleteSera;
			case CID_Ousaka:	return curr >= eContactStep.CompleteOusaka;
			default:			Log.Error("invalid char id: " + charId);
								return false;
		}
	}

	/// <summary>
	/// 現在のコンタクトステップを返す
	/// </summary>
	public static eContactStep GetContactStep()
	{
		return (eContactStep) GetIntVar(ContactStepVarName);
	}

	// プロローグの留守電: コンタクトステップ
	public enum eContactStep
	{
		/// <summary>
		/// The code compares steps with &lt; and &gt;=, so it relies on this ascending numeric
		/// order. Finished at 255 sits above every other step.
		/// </summary>
		None					= 0,		// プロローグ開始ステップ
		CompleteAsakura			= 10,		// 次のリアクションは浅倉彩花
		CompleteTutorialBeforeTalk = 20,	// 次はトーク画
		CompleteTutorialAfterTalk = 30,		// 次の留守電は望月りんね
		CompleteMochizuki		= 40,		// 望月りんねのコンタクトステップ更新済み・芹沢・想桜・園崎待ち
		CompleteSera			= 50,		// 芹沢ゆりあのコンタクトステップ更新済み・想桜・園崎待ち
		CompleteOusaka			= 60,		// 想桜すみれのコンタクトステップ更新済み・園崎待ち
		CompleteSonozaki		= 70,		// 園崎のコンタクトステップ更新済み
		Finished				= 255,		// プロローグ完了
	}

	public enum eFirstStep
	{
		None 					= 0,        // はじめから
		MadeTerms   			= 10,       // 利用規約同意後
		RegisteredMember   		= 20,       // 初回情報登録後
		PlayedPrologue			= 30,       // プロローグ完了後
		UpdatedProfile		    = 40,       // プロフィール情報更新後
		Finished				= 255,      // 初回全て終了
	}

	#region データ書き込み・取得

	/// <summary>
	/// int型のデータを取得
	/// </summary>	
	private static int GetIntVar(string name)
	{
		return cSystem.VIPGameMgr.GetScriptVariable(name).IntValue;
	}

	/// <summary>
	/// 日付型のデータを取得、null: 定義なし
	/// </summary>	
	private static DateTime? GetDateTimeVar(string name)
	{
		// An empty string means no date is set. Any exception from reading or parsing is logged
		// and also yields null.
		try {
			var value = cSystem.VIPGameMgr.GetScriptVariable(CSUnlockDateVarName).StringValue;
			if (string.IsNullOrEmpty(value)) {
				return null;
			}
			return VIPNetworkHelper.ToDateTime(value);
		}
		catch (Exception ex) {
			Log.Error(ex.ToString());
			return null;
		}
	}

	/// <summary>
	/// int型のデータを書き込む
	/// </summary>	
	private static void SetIntVar(string name, int value)
	{
		cSystem.VIPGameMgr.SetScriptVariable(name, new NovelEngine.VarEntry(value));
	}

	/// <summary>
	/// 日付型のデータを書き込む
	/// </summary>	
	private static void SetDateTimeVar(string name, DateTime? value)
	{
		// A null value is stored as an empty string, which GetDateTimeVar reads back as null.
		var strValue = value.HasValue
			? VIPNetworkHelper.ToString(value.Value)
			: string.Empty;
		cSystem.VIPGameMgr.SetScriptVariable(name, new NovelEngine.VarEntry(strValue));
	}

	#endregion

	#region LOVを使ってキャラ解放する仕組みの管理

	/// <summary>
	/// キャラ解放日時を更新
	/// </summary>
	private static void UpdateNextUnlockDate()
	{
		// The date is computed at most once per step. It is skipped when Finished, when a date is
		// already set, when no condition applies, or when used LOV is below condition.usedLov.
		var curr = (eContactStep) GetIntVar(ContactStepVarName);
		if (curr >= eContactStep.Finished) {
			return;		// 全キャラ解放済み
		}
		if (GetDateTimeVar(CSUnlockDateVarName) != null) {
			return;		// 解放日算出済み
		}

		var condition = GetUnlockCondition();
		if (condition == null) {
			return; // 解放条件なし
		}
		var usedLov = GetIntVar(CSUsedLovVarName);
		if (usedLov < condition.usedLov) {
			return;		// LOVが規定値より少ない
		}

		// Example: with timeHour 21, calling at 10:00 gives today 21:00, and calling at 22:30
		// gives tomorrow 21:00.
		var unlockDate = DateTime.Today.AddHours(condition.timeHour);
		if (DateTime.Now > unlockDate) {
			unlockDate = unlockDate.AddDays(1d);
		}
		SetDateTimeVar(CSUnlockDateVarName, unlockDate);
	}

	/// <summary>
	/// コンタクトステップ更新条件を返す
	/// </summary>
	private static cCoreMasterSetting.CharUnlockCondition GetUnlockCondition()
	{
		// Only steps 40–69 have a condition: 40–49 maps to Sera, 50–59 to Ousaka and 60–69 to
		// Sonozaki. Earlier and later steps give null.
		var step = (eContactStep) GetIntVar(ContactStepVarName);
		var master = cSystem.VIPGameMgr.GetCoreMaster();
		if (step < eContactStep.CompleteMochizuki)	{ return null; }
		if (step < eContactStep.CompleteSera)		{ return master.SeraUnlockCondition; }
		if (step < eContactStep.CompleteOusaka)		{ return master.OusakaUnlockCondition; }
		if (step < eContactStep.CompleteSonozaki)	{ return master.SonozakiUnlockCondition; }
		return null;
	}

	#endregion

	#region デバッグ用後続処理

	/// <summary>
	/// 次の物語を解放する
	/// </summary>
	public static void DebugNextPrologue()
	{
		// Sets a large spent total and today's midnight as the unlock date, so the next home start
		// sees the date as already passed.
		if (GetIntVar(ContactStepVarName) < (int) eContactStep.Finished) {
			SetIntVar(CSUsedLovVarName, 9999);
			SetDateTimeVar(CSUnlockDateVarName, DateTime.Today);
		}
	}

	/// <summary>
	/// プロローグをスキップする
	/// </summary>
	public static void DebugSkipPrologue()
	{
		// Jumps straight to Finished; used LOV and the unlock date are left as they are.
		if (GetIntVar(ContactStepVarName) < (int) eContactStep.Finished) {
			SetIntVar(ContactStepVarName, (int) eContactStep.Finished);
		}
	}

	#endregion
}
