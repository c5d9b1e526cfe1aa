/*
 * Boots the game by opening Caution, then checks System's managers: preference files written
 * through Utils transactions and read back, recovery from a damaged file, the account backup,
 * localized labels, logging, the thread manager, push clicks and the SQLite chat store. Preference
 * checks read files straight from disk through Persistent. Localization, log delivery and thread
 * callbacks finish on later frames, so those checks advance frames or poll with Until.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UTNotifications;
using Xunit;

// What System's managers do once booted, and the chat store.
public class SystemTests : GameHost
{
	public SystemTests() { Open<cSceneCaution>("Caution"); }

	/// <summary>
	/// The path is built by concatenation rather than Path.Combine, so it relies on GetDirectory
	/// returning a directory that ends in a separator.
	/// </summary>
	static string Persistent(string name) { return cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent) + cPreferenceManager.GetFilename(name); }

	[Fact]
	public void PreferencesAreSavedEncryptedAndReadBackEqual()
	{
		// The lambda fills the save and account data, and the transaction writes both files.
		Utils.SaveAccountTransaction((save, account) =>
		{
			save.FirstStep = cVIPPrologue.eFirstStep.MadeTerms;
			save.VolumeBGM = 0.25f;
			save.SetExtraData("key", "value");
			account.MemberId = 42;
			account.MemberRandKey = "rand";
		});
		byte[] file = File.ReadAllBytes(Persistent("account"));
		// The member key must not appear as UTF-8 text in the raw file, so the account file is not
		// stored as plain text.
		Assert.DoesNotContain("rand", System.Text.Encoding.UTF8.GetString(file));

		// Re-initializing and loading both files makes the asserts below go through the
		// file-reading path, not just the values still held in memory.
		cSystem.PrefMgr.Initialize();
		cSystem.PrefMgr.LoadSystem();
		cSystem.PrefMgr.LoadAccount();
		Assert.Equal(cVIPPrologue.eFirstStep.MadeTerms, cSystem.PrefMgr.SaveData.FirstStep);
		Assert.Equal(0.25f, cSystem.PrefMgr.SaveData.VolumeBGM);
		Assert.Equal("value", cSystem.PrefMgr.SaveData.GetStringExtraData("key", ""));
		Assert.Equal(42, cSystem.PrefMgr.AccountData.MemberId);
		Assert.Equal("rand", cSystem.PrefMgr.AccountData.MemberRandKey);

		// Two saves of the same data differ: each gets its own random ManageValue.
		cSystem.PrefMgr.SaveAccount();
		Assert.NotEqual(file, File.ReadAllBytes(Persistent("account")));
	}

	[Fact]
	public void DamagedPreferenceFilesAreMovedAsideAndDefaultsUsed()
	{
		Utils.SaveSystemTransaction(save => save.FirstStep = cVIPPrologue.eFirstStep.Finished);
		string path = Persistent("save");
		byte[] bytes = File.ReadAllBytes(path);
		// XOR with 0x55 flips bits in the byte at the middle of the file to damage it.
		bytes[bytes.Length / 2] ^= 0x55;
		File.WriteAllBytes(path, bytes);

		cSystem.PrefMgr.Initialize();
		cSystem.PrefMgr.LoadSystem();
		// The damaged file yields the default FirstStep of None.
		Assert.Equal(cVIPPrologue.eFirstStep.None, cSystem.PrefMgr.SaveData.FirstStep);
		Assert.False(File.Exists(path));
		// Exactly one file named after the original plus an added extension exists; that file is
		// the copy moved aside.
		Assert.Single(Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + ".*"));
	}

	[Fact]
	public void AccountBackupSurvivesAWipedPreferenceFile()
	{
		Utils.SaveAccountTransaction((save, account) => { account.MemberId = 7; account.MemberRandKey = "kept"; });
		// The copy stays in the game's own storage, beside the account file.
		int files = Directory.GetFiles(Application.persistentDataPath).Length;
		AccountKeeper.KeepAccount();
		// Counting files before and after shows KeepAccount adds exactly one.
		Assert.Equal(files + 1, Directory.GetFiles(Application.persistentDataPath).Length);
		cSystem.PrefMgr.ResetAllPreferenceFile();
		// After the wipe no account remains.
		Assert.False(cSystem.PrefMgr.AccountData.HasAccount());

		AccountKeeper.RestoreAccount();
		Assert.Equal(7, cSystem.PrefMgr.AccountData.MemberId);
		Assert.Equal("kept", cSystem.PrefMgr.AccountData.MemberRandKey);

		AccountKeeper.RemoveBackup();
		cSystem.PrefMgr.ResetAllPreferenceFile();
		AccountKeeper.RestoreAccount();
		// With the backup removed, RestoreAccount has nothing to bring back.
		Assert.False(cSystem.PrefMgr.AccountData.HasAccount());
	}

	[Fact]
	public void TextsFollowTheChosenLanguage()
	{
		var label = new GameObject("label").AddComponent<cLocalizeItemText>();
		// The key goes into the private field before the label's first frame, which is when it
		// localizes.
		SceneData.Set(label, "m_Property", "button_retry");
		// The label localizes itself when it starts.
		Frames(1);
		// This is the default language's text for the key.
		Assert.Equal("再試行", label.GetComponent<Text>().text);
		// A second label of the same key takes the cached text.
		var second = new GameObject("second").AddComponent<cLocalizeItemText>();
		SceneData.Set(second, "m_Property", "button_retry");
		var third = new GameObject("third").AddComponent<cLocalizeItemText>();
		SceneData.Set(third, "m_Property", "button_close");
		// A key that the data does not hold keeps the label's own text.
		var own = new GameObject("own").AddComponent<cLocalizeItemText>();
		own.GetComponent<Text>().text = "own";
		// The key is set after the text, so a label keeps its own text only because the lookup
		// found nothing.
		SceneData.Set(own, "m_Property", "no_such_key");
		Frames(1);
		Assert.Equal("own", own.GetComponent<Text>().text);

		// A switch of language reaches the started labels through Reflesh, and the cached key too;
		// a label that starts while the refresh runs does not stop it.
		cSystem.LocalizeMgr.Language = SystemLanguage.English;
		cSystem.LocalizeMgr.Reflesh();
		Assert.True(Until(() => label.GetComponent<Text>().text == "Retry"));
		var late = new GameObject("late").AddComponent<cLocalizeItemText>();
		SceneData.Set(late, "m_Property", "button_title");
		// Until polls across frames because the refresh and the late label's start both finish on
		// later frames.
		Assert.True(Until(() => second.GetComponent<Text>().text == "Retry" && third.GetComponent<Text>().text == "Close" && late.GetComponent<Text>().text == "To title"));
		Assert.Equal("Retry", Localize.S("button_retry"));
		// The format key puts its argument into the text.
		Assert.Equal("Buy Potion?", Localize.S("popup_buy_item_body_format", "Potion"));
		// A key that the data does not hold gives an empty text; so does a language it lacks.
		Assert.Equal("", Localize.S("no_such_key"));
		cSystem.LocalizeMgr.Language = SystemLanguage.German;
		// German has no data, so even a known key gives an empty text.
		Assert.Equal("", Localize.S("button_ok"));
	}

	[Fact]
	public void LogLinesReachTheConsoleAndTheCacheFolder()
	{
		var lines = new System.Collections.Generic.List<string>();
		Application.LogCallback collect = (text, stack, type) => lines.Add(text);
		Application.logMessageReceived += collect;
		try
		{
			Log.Info("hello from the test");
			var thread = new System.Threading.Thread(() => Log.Warn("from another thread"));
			thread.Start();
			thread.Join();
			// A line logged from another thread has not reached the callback yet; it arrives only
			// after Frames(1).
			Assert.DoesNotContain(lines, l => l.Contains("another thread"));
			Frames(1);
		}
		finally { Application.logMessageReceived -= collect; }
		// A prefix ending in ". " comes before each message, so the checks match on the end of the
		// line.
		Assert.Contains(lines, l => l.EndsWith(". hello from the test"));
		Assert.Contains(lines, l => l.EndsWith(". from another thread"));
		// Single requires exactly one App.*.log file in the cache's Log folder.
		string log = Directory.GetFiles(Path.Combine(Application.temporaryCachePath, "Log"), "App.*.log").Single();
		Assert.Contains("hello from the test", File.ReadAllText(log));
	}

	[Fact]
	public void ThreadManagerRunsTasksOffTheMainThread()
	{
		int main = System.Threading.Thread.CurrentThread.ManagedThreadId;
		int worker = main, finished = 0;
		System.Collections.IEnumerator Work()
		{
			worker = System.Threading.Thread.CurrentThread.ManagedThreadId;
			yield return null;
		}
		// The enumerator runs on a worker thread, and the callback comes back on the main thread.
		cSystem.ThreadMgr.Play(Work(), () => finished = System.Threading.Thread.CurrentThread.ManagedThreadId);
		Assert.True(Until(() => finished != 0));
		Assert.NotEqual(main, worker);
		Assert.Equal(main, finished);
		// Count returns to 0 once the finished task is dropped.
		Assert.Equal(0, cSystem.ThreadMgr.Count);

		bool stopped = false;
		System.Collections.IEnumerator Forever()
		{
			while (true) { System.Threading.Thread.Sleep(1); yield return null; }
		}
		int id = cSystem.ThreadMgr.Play(Forever(), () => stopped = true);
		Frames(2);
		cSystem.ThreadMgr.Stop(id);
		Assert.True(Until(() => stopped));

		// Stopped before the scheduler has started it, a task is dropped and still calls back.
		bool early = false;
		// Stop is called in the same frame as Play, and the callback has already run by the time
		// Stop returns.
		cSystem.ThreadMgr.Stop(cSystem.ThreadMgr.Play(Forever(), () => early = true));
		Assert.True(early);
		Assert.True(Until(() => cSystem.ThreadMgr.Count == 0));
	}

	[Fact]
	public void PushRegistrationIsTheDeviceTokenAndAClickOpensTalk()
	{
		Frames(2);
		Assert.StartsWith("desktop-", cSystem.NotificationMgr.GetDeviceToken());

		var master = ScriptableObject.CreateInstance<cCharMasterSetting>();
		var row = new cCharMasterSetting.CharMaster();
		// This row maps charId 3 to charMemberId 1003, the value the push payload carries.
		SceneData.Set(row, "charId", 3);
		SceneData.Set(row, "charMemberId", 1003);
		master.Data.Add(row);
		cSystem.VIPGameMgr.SetCharacterMaster(master);

		Utils.FastLoadScene(cSystem.SceneCtrl, "Shop");
		Frames(3);
		var push = new ReceivedNotification("", "", 1, new System.Collections.Generic.Dictionary<string, string> { { "charMemberId", "1003" } });
		// Simulating the click on the push leads, within three frames, to the Talk scene with the
		// character that owns member id 1003.
		Manager.Instance.SimulateClicked(push);
		Frames(3);
		Assert.Equal("Talk", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(3, cSystem.VIPSystemMgr.talkCharId);
	}

	[Fact]
	public void ChatStoreKeepsMessagesPerCharacterInSqlite()
	{
		var db = new DatabaseService();
		db.SetupDB();
		for (long id = 1; id <= 5; id++)
			db.AddMessage(new StoredMessage { messageId = id, charId = id <= 3 ? 1 : 2, body = "m" + id, date = System.DateTime.UtcNow });
		// Reusing messageId 2 replaces that row instead of adding one.
		db.AddMessage(new StoredMessage { messageId = 2, charId = 1, body = "replaced" });
		db.AddMessage(new StoredMessage { messageId = -1, charId = 1, body = "unsent" });

		// The negative-id message is not counted, so character 1 still holds 3.
		Assert.Equal(3, db.MessageCount(1));
		// GetMessages returns messages newest first by id.
		Assert.Equal(new long[] { 3, 2, 1 }, db.GetMessages(1, 10).Select(m => m.messageId).ToArray());
		// Messages older than id 3, up to 10, are 2 (now "replaced") and then 1.
		Assert.Equal(new[] { "replaced", "m1" }, db.GetOlderMessages(1, 10, 3).Select(m => m.body).ToArray());
		db.DeleteMessageByCharId(1);
		Assert.Equal(0, db.MessageCount(1));
		// Deleting character 1's messages leaves character 2's two messages in place.
		Assert.Equal(2, db.MessageCount(2));
		db.Close();
		// The database file lives in the persistent directory and remains after Close.
		Assert.True(File.Exists(Persistent("database")));
	}
}
