/*
 * Shared network helpers. Requests are built from API objects: a single object goes to its own
 * endpoint, while several go to a "multi" endpoint after duplicate UpdateVariables are merged.
 * Bodies are MessagePack-packed and then Rijndael-encrypted in CBC mode, and Decode reverses those
 * steps for Parser. Other helpers watch the connect manager's subject data for finished or failed
 * requests, convert dates and the app version, and dump nested data as indented text. Encode and
 * Decode share one key, cached in a static field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.Collections.Generic; 
using Library.DesignPattern.cSubjectData;
using static Library.Common.cnxDefine;

using VIPNetworkAPI;

/// <summary>
/// Network common delegate
/// </summary>
public static class VIPNetworkHelper {
  /// <summary>
  /// pass
  /// </summary>
  static private byte[] _secretKey = null;
  const string SecretPass = "SECRET_PASS_PLACEHOLDER";

  /// <summary>
  /// cipher key
  /// </summary>
  /// <returns>The secret key.</returns>
  private static byte[] GetSecretKey() {
    // The key is built on first use and cached. The pass's UTF-8 bytes are copied into a 32-byte
    // buffer, so the key always has 32 bytes, and any tail past the pass stays zero.
    if (_secretKey == null) {
      var tempKey = Encoding.UTF8.GetBytes(SecretPass);
      _secretKey = new byte[32]; 
      Array.Copy(tempKey, _secretKey, tempKey.Length);
    }
    return _secretKey;
  }

  /// <summary>
  /// Encode the specified source.
  /// </summary>
  /// <returns>The encode.</returns>
  /// <param name="source">Source.</param>
  public static byte[] Encode(Dictionary<string, object> source) {
    var p = new MiniMessagePack.MiniMessagePacker();
    // The dictionary is packed before encryption, so Decode must undo the steps in reverse:
    // decrypt first, then unpack.
    var packed = p.Pack(source);
    //encrypt
    using (var crypto = new RijndaelManaged()) {
      crypto.Mode = CipherMode.CBC; 
      crypto.Key = GetSecretKey();
      crypto.IV = new byte[16];
      using (var stream = new MemoryStream())
        using (var encryptor = new CryptoStream(stream, crypto.CreateEncryptor(), CryptoStreamMode.Write)) {
        encryptor.Write(packed, 0, packed.Length);
        // FlushFinalBlock writes the padded last block into the stream. Reading the stream before
        // this call would miss that block.
        encryptor.FlushFinalBlock();
        return stream.ToArray();
      }
    }
  }

  /// <summary>
  /// Decode the specified bytes.
  /// </summary>
  /// <param name="bytes">Bytes.</param>
  public static Dictionary<string, object> Decode(byte[] bytes) {
    //decrypt
    using (var crypto = new RijndaelManaged()) {
      crypto.Mode = CipherMode.CBC; 
      crypto.Key = GetSecretKey();
      crypto.IV = new byte[16];
      using (var stream = new MemoryStream(bytes))
        using (var decryptor = new CryptoStream(stream, crypto.CreateDecryptor(), CryptoStreamMode.Read))
        using (var decrypted = new MemoryStream()) {
        // CopyTo drains the decrypting stream, so the packer receives the full plaintext as one
        // array.
        decryptor.CopyTo(decrypted);
        var packer = new MiniMessagePack.MiniMessagePacker();
        // The as-cast gives null when the top-level value is not a string-keyed dictionary, and
        // callers receive that null.
        return packer.Unpack(decrypted.ToArray()) as Dictionary<string, object>;
      }
    }
  }

  /// <summary>
  /// Dump the received data for debugging
  /// </summary>
  /// <param name="obj">Object.</param>
  public static String Dump(object obj) {
	StringBuilder builder = new StringBuilder();
	DumpObject(obj, 0, builder);
	return builder.ToString();
  }

  /// <summary>
  /// Dispatch depends on the runtime shape: dictionaries and lists recurse, and anything else is
  /// written as one line. Strings are not IList, so they print whole.
  /// </summary>
  private static void DumpObject(object obj, int depth, StringBuilder builder) {
	var dict = obj as System.Collections.IDictionary;
	if (dict != null) {
	  DumpDictionary(dict, depth, builder);
	  return;
	}
	var list = obj as System.Collections.IList;
	if (list != null) {
	  DumpList(list, depth, builder);
	  return;
	}
	Writeln(obj, depth, builder);
  }

  private static void DumpDictionary(System.Collections.IDictionary dict, int depth, StringBuilder builder) {
	Writeln("{", depth, builder);
	foreach (var key in dict.Keys) {
	  Writeln(key + ":", depth + 1, builder);
	  // A key goes one level deeper than its braces and its value two. For example, {a:1} at depth
	  // 0 prints "{", " a:", "  1", "}".
	  DumpObject(dict[key], depth + 2, builder);
	}
	Writeln("}", depth, builder);
  }

  private static void DumpList(System.Collections.IList list, int depth, StringBuilder builder) {
	Writeln("[", depth, builder);
	foreach (var v in list) {
	  DumpObject(v, depth + 1, builder);
	}
	Writeln("]", depth, builder);
  }

  private static void Writeln(object value, int depth, StringBuilder builder) {
	string indent = new String(' ', depth);
	builder.Append(indent + (value ?? "null").ToString() + '\n');
  }

  /// <summary>
  /// String -> DateTime (UTC)
  /// </summary>
  /// <returns>The date time.</returns>
  /// <param name="source">Source.</param>
  public static DateTime ToDateTime(string source) {
	// RoundtripKind keeps the kind given by the text, so a trailing Z parses as UTC instead of
	// being shifted to local time.
	return DateTime.Parse(source, null, System.Globalization.DateTimeStyles.RoundtripKind);
  }

  /// <summary>
  /// DateTime -> String (UTC)
  /// </summary>
  /// <returns>The string.</returns>
  /// <param name="source">Source.</param>
  public static string ToString(DateTime source) {
	// The Z is a literal and no conversion happens, so a local DateTime passed in is written as if
	// it were UTC.
	return source.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
  }

  public static Dictionary<string, string> GetHttpHeader() {
	var header = new Dictionary<string, string>();
	header.Add("Content-Type", "application/octet-stream");
	return header;
  }

  public static void CreateRequest(string domain, APIObject[] objs, out string resUrl, out System.Collections.Generic.Dictionary<string, object> resParams) { 
	// A single object posts to domain plus its name, with its packed fields as the body. Any other
	// count, including zero, posts to domain plus "multi", keyed by object name. Two objects with
	// the same name would overwrite each other there, and UpdateVariables avoid this by being
	// merged first.
	if (objs.Length == 1) {
	  var api = objs.First();
	  resUrl = domain + api.GetName();
	  resParams = api.PackValue();
	} else {
	  objs = CompactAPI(objs);  // まとめられるのはまとめる
	  resUrl = domain + "multi";
	  resParams = new Dictionary<string, object>();
	  foreach (var api in objs) {
		resParams[api.GetName()] = api.PackValue();
	  }
	}
  }

  /// <summary>
  /// Each later UpdateVariables is merged into the first one found, and its slot is nulled in the
  /// caller's array. A new array is built only when at least one merge happened.
  /// </summary>
  private static APIObject[] CompactAPI(APIObject[] objs) {
	bool compactable = false;
	UpdateVariables master = null;
	// UpdateVariablesが複数あったら1つにしたい
	for (var i = 0; i < objs.Length; i++) {
	  var obj = objs[i] as UpdateVariables;
	  if (obj != null) {
		if (master == null) {
		  master = obj;
		} else {
		  MergeUpdateVariables(master, obj);
		  objs[i] = null;
		  compactable = true;
		}
	  }
	}
	if (compactable) {
	  return objs.Where((n, i) => n != null).ToArray();
	}
	return objs;
  }

  // masterにotherをマージする
  private static void MergeUpdateVariables(UpdateVariables master, UpdateVariables other) {
	// Items match by name. A later item with the same name replaces the earlier one, so the last
	// value for a variable wins, and new names are appended in order.
	foreach (var n in other.items) {
	  var found = master.items.FindIndex(o => o.name == n.name);
	  if (found >= 0) {
		// override
		master.items[found] = n;
	  } else {
		// add
		master.items.Add(n);
	  }
	}
  }

  public static string GetPlatform() {
	switch (Application.platform) {
	  case RuntimePlatform.IPhonePlayer: return "ios";
	  // Every platform other than iPhone, editor included, reports "android".
	  default: return "android";
	}
  }

  /// <summary>
  /// アプリバージョンを数値に変える時の計算方法
  /// 1.2.3 → 10000*1 + 100*2 + 3
  /// </summary>
  /// <returns>The app version value.</returns>
  /// <param name="unit">Unit.</param>
  /// <param name="count">Count.</param>
  public static int GetAppVersionValue(int unit=100, int count=3) {
 	var version = PackageInfo.GetDisplayVersion();
	var values = (version ?? string.Empty).Split('.')
		  .Select(n => Utils.ToInt32(n, 0))
		  .ToList(); 
	if (values.Count > count) {
	  values.RemoveRange(count, values.Count - count);
	} else if (values.Count < count) {
	  values.AddRange(Enumerable.Repeat(0, count - values.Count));
	}
	return values.Aggregate((sum, n) => sum * unit + n); 
  }


  /// <summary>
  /// nullを除いて配列にして返す
  /// </summary>
  /// <returns>The pack values.</returns>
  public static APIObject[] APIs(params APIObject[] array) {
	return array.Where((n, i) => n != null).ToArray();
  }

  /// <summary>
  /// ゲーム内変数が更新された時用のデータを作る
  /// 該当する変数が1つもなければnullを返す
  /// 送信した後、変更フラグをクリアしておく
  /// </summary>
  /// <returns>The update variables.</returns>
  public static UpdateVariables CreateUpdateVariables() {
	var varEntryList = cSystem.VIPGameMgr.GetModifiedScriptVariables();
	if (varEntryList.Count == 0) return null;
	var info = new UpdateVariables();
	foreach (var kv in varEntryList) {
	  info.items.Add(VIPConvert.ToAPIVariable(kv));
	}
	cSystem.VIPGameMgr.ClearModifiedMarkOfAllScriptVariable();
	return info;
  }

  public static T GetAPI<T>(this List<APIObject> objs) where T : class, APIObject {
	// Returns the first object that is a T, subclasses included, or null if there is none.
	return objs.Find(n => n is T) as T;
  }

  /// <summary>
  /// 指定のitemを持つresponseが得られるまで忍耐強く粘り強く最後まで待ち続ける
  /// itemは複数指定してもいいが、
  /// リクエストしそうな組を列挙して呼び出し元毎に指定した方がリークが多発して強そう
  /// </summary>
  public static void EachConnectFinishSubject(this cMonoBehaviourEx subject, string requestName, Action<List<APIObject>, bool> block) {
	Utils.EachSubject<cVIPServerConnectManager>(subject, (data) => {
		// Only ConnectFinished events are handled. Here data[2] holds the connect type, data[0]
		// the responses, data[1] the error flag and data[3] the request objects that were sent.
		if (data.Command == eSendType.ConnectFinished) {
		  var eConnectType = (cVIPServerConnectManager.eConnectType)(int)data[2];
		  if (eConnectType != 0) return; // Server Only
		  // レスポンス受け取り
		  if (requestName != null) {
			// 指定した名前のオブジェクトが来なかったら何もしない
			var apiObjectList = data[3] as List<APIObject>;
			// With a name given, the callback runs only when a request of that name was part of
			// the batch.
			if (!apiObjectList.Any(n => n.GetName() == requestName)) return;
		  }
		  var responses = data[0] as List<APIObject>;
		  var withError = Convert.ToBoolean(data[1]);
		  // A null response list skips the callback even when the request matched.
		  if (responses != null) {
			block(responses, withError);
		  }
		} 
	});
  }
  public static void EachConnectFinishSubject(this cMonoBehaviourEx subject, Action<List<APIObject>> block) {
	// This overload applies no name filter and discards the error flag.
	EachConnectFinishSubject(subject, null, (responses, withError) => {
		block(responses);
	});
  }

  public static bool AnyNetwotkError(cMonoBehaviourEx subject, Func<APIObject, bool> block) {
	// Only a cVIPServerConnectManager subject is scanned. Entries with the three error commands
	// are checked, and the first request object for which block returns true ends the search with
	// true.
	if (subject != null && subject.SubjectData != null && subject is cVIPServerConnectManager) {
    var cnt = subject.SubjectData.Count();
    for (int i=0; i<cnt; i++) {
      var data = subject.SubjectData[i];
		  switch (data.Command) {
		  case eSendType.ConnectError:
		  case eSendType.ConnectTimeOut:
		  case eSendType.ServerError:
			// ネットワーク関連
			var apiObjecList = data[1] as List<APIObject>;
			if (apiObjecList != null) {
			  foreach (var apiObject in apiObjecList) {
				if (block(apiObject)) return true;
			  }
			}
			continue;
		  }
		}
	}
	return false;
  }

  /// <summary>
  /// 生成ヘルパー
  /// </summary>
  /// <returns>The to list.</returns>
  /// <param name="bytes">Bytes.</param>
  /// <typeparam name="T">The 1st type parameter.</typeparam>
  public static List<T> BytesToList<T>(byte[] bytes) where T: class, APIObject, new() {
	var list = new List<T>();
	var p = new MiniMessagePack.MiniMessagePacker();
	// The bytes must unpack to a top-level list; any other shape logs "no data" and returns an
	// empty list.
	var datas = p.Unpack(bytes) as List<object>;
	if (datas == null) {
	  Log.Error("no data");
	  return list;
	}
	var bad = false; 
	foreach (var source in datas) {
	  if (source is Dictionary<string, object>) {
		var data = source as Dictionary<string, object>;
		var obj = new T();
		obj.UnpackValue(data);
		list.Add(obj);
	  } else {
		// Non-dictionary entries are skipped, and one error is logged after the loop however many
		// were bad, so the valid entries are still returned.
		bad = true;
	  }
	}
	if (bad) Log.Error("bad format");
	return list;
  }
}
