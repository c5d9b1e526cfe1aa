/*
 * Defines request and response messages, each turning its public fields into a string-keyed
 * dictionary and back. PackValue builds a new dictionary with one entry per field. Dates go out
 * through VIPNetworkHelper.ToString, and lists go out as lists of the elements' own dictionaries.
 * UnpackValue reads the same keys back through the U helpers and overwrites the fields. The keys
 * written in PackValue and read in UnpackValue must match character for character, or a field will
 * not round-trip.
 */
using System.Collections.Generic;
using System;

namespace VIPNetworkAPI
{
	/// <summary>
	/// The date goes on the wire as a string from VIPNetworkHelper.ToString and is read back with
	/// U.UnpackDateTime, so those two must agree on a format for the date to survive a round trip.
	/// </summary>
	public class ResGetNewsDetail : APIObject
	{
		/// <summary>
		/// GetName returns this constant, and every class here follows the same pattern, so
		/// renaming a class does not change the message name it reports.
		/// </summary>
		public const string Name= "resGetNewsDetail";
		
		public int newsId;
		public int type;
		/// <summary>
		/// Until UnpackValue or a caller sets it, PackValue sends Const.DefaultTime converted to a
		/// string.
		/// </summary>
		public DateTime date = Const.DefaultTime;
		public string subject = string.Empty;
		public string body = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// A new dictionary is built on every call, so changing it later does not touch this
		/// object. Dictionary.Add throws on a repeated key, so each key may appear only once.
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("newsId", this.newsId);
			dict.Add("type", this.type);
			dict.Add("date", VIPNetworkHelper.ToString(this.date));
			dict.Add("subject", this.subject);
			dict.Add("body", this.body);
			return dict;
		}
		/// <summary>
		/// Every field is assigned from the dictionary, so values set before this call are replaced
		/// rather than merged.
		/// </summary>
		public void UnpackValue (Dictionary<string, object> dict) {
			this.newsId = U.UnpackInt(dict, "newsId");
			this.type = U.UnpackInt(dict, "type");
			this.date = U.UnpackDateTime(dict, "date");
			this.subject = U.UnpackString(dict, "subject");
			this.body = U.UnpackString(dict, "body");
		}
	}

	/// <summary>
	/// Fields left at their string.Empty defaults are still packed, so every key is always present
	/// in the dictionary.
	/// </summary>
	public class Login : APIObject
	{
		public const string Name= "login";
		
		public int memberId;
		public string randKey = string.Empty;
		public string platform = string.Empty;
		public string deviceToken = string.Empty;
		public string device = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// For example, memberId 5 with other fields unset packs as memberId → 5 (boxed int) and
		/// each string key → "".
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("memberId", this.memberId);
			dict.Add("randKey", this.randKey);
			dict.Add("platform", this.platform);
			dict.Add("deviceToken", this.deviceToken);
			dict.Add("device", this.device);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.memberId = U.UnpackInt(dict, "memberId");
			this.randKey = U.UnpackString(dict, "randKey");
			this.platform = U.UnpackString(dict, "platform");
			this.deviceToken = U.UnpackString(dict, "deviceToken");
			this.device = U.UnpackString(dict, "device");
		}
	}

	public class ResLogin : APIObject
	{
		public const string Name= "resLogin";
		
		public string sessionId = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("sessionId", this.sessionId);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.sessionId = U.UnpackString(dict, "sessionId");
		}
	}

	/// <summary>
	/// Carries no fields. PackValue returns an empty dictionary and UnpackValue ignores its
	/// argument, so only Name tells this message apart from others.
	/// </summary>
	public class GetTransferCode : APIObject
	{
		public const string Name= "getTransferCode";
		
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
		}
	}

	public class ResGetTransferCode : APIObject
	{
		public const string Name= "resGetTransferCode";
		
		public string transferCode = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("transferCode", this.transferCode);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.transferCode = U.UnpackString(dict, "transferCode");
		}
	}

	/// <summary>
	/// Like GetTransferCode, this has no payload and differs only by Name.
	/// </summary>
	public class RenewTransferCode : APIObject
	{
		public const string Name= "renewTransferCode";
		
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
		}
	}

	public class ResRenewTransferCode : APIObject
	{
		public const string Name= "resRenewTransferCode";
		
		public string transferCode = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("transferCode", this.transferCode);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.transferCode = U.UnpackString(dict, "transferCode");
		}
	}

	public class GetLOVMaster : APIObject
	{
		public const string Name= "getLOVMaster";
		// android / ios
		public string platform = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("platform", this.platform);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.platform = U.UnpackString(dict, "platform");
		}
	}

	public class ResGetLOVMaster : APIObject
	{
		public const string Name= "resGetLOVMaster";
		
		/// <summary>
		/// The initializer makes PackValue on a new object produce an empty list under "items"
		/// rather than failing on a null list.
		/// </summary>
		public List<LOVMaster> items = new List<LOVMaster>();
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			// ConvertAll calls PackValue on each element, so the result is a list of nested
			// dictionaries, one per LOVMaster. Every element must be non-null for this to
			// complete.
			dict.Add("items", this.items.ConvertAll(n => n.PackValue()));
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			// The whole list is replaced by what U.UnpackObjectArray returns. The type argument
			// must be the same class whose PackValue produced the nested entries.
			this.items = U.UnpackObjectArray<LOVMaster>(dict, "items");
		}
	}

	public class LOVMaster : APIObject
	{
		public const string Name= "LOVMaster";
		
		public int lovCount;
		public string iapItemId = string.Empty;
		public string title = string.Empty;
		//3桁区切り
		public string price = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// Keys are added in a different order from the field declarations. Lookups in UnpackValue
		/// go by key, so the order has no effect.
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("iapItemId", this.iapItemId);
			dict.Add("lovCount", this.lovCount);
			dict.Add("title", this.title);
			dict.Add("price", this.price);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.iapItemId = U.UnpackString(dict, "iapItemId");
			this.lovCount = U.UnpackInt(dict, "lovCount");
			this.title = U.UnpackString(dict, "title");
			this.price = U.UnpackString(dict, "price");
		}
	}

	public class Iap : APIObject
	{
		public const string Name= "iap";
		
		// android / ios
		public string platform = string.Empty;
		public string receipt = string.Empty;
		// androidの場合のみ
		public string originalJson = string.Empty;
		// androidの場合のみ
		public string signature = string.Empty;
		public string iapItemId = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// originalJson and signature are added for every platform, as empty strings unless set, so
		/// the receiver always finds both keys.
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("platform", this.platform);
			dict.Add("receipt", this.receipt);
			dict.Add("originalJson", this.originalJson);
			dict.Add("signature", this.signature);
			dict.Add("iapItemId", this.iapItemId);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.platform = U.UnpackString(dict, "platform");
			this.receipt = U.UnpackString(dict, "receipt");
			this.originalJson = U.UnpackString(dict, "originalJson");
			this.signature = U.UnpackString(dict, "signature");
			this.iapItemId = U.UnpackString(dict, "iapItemId");
		}
	}

	public class ResIap : APIObject
	{
		public const string Name= "resIap";
		
		/// <summary>
		/// This status is an int read with U.UnpackInt, while ResPostContact's status is a bool
		/// read with U.UnpackBool. The same key name carries different types in the two responses.
		/// </summary>
		public int status;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("status", this.status);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.status = U.UnpackInt(dict, "status");
		}
	}

	public class CheckVersion : APIObject
	{
		public const string Name= "checkVersion";
		
		// android / ios
		public string platform = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("platform", this.platform);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.platform = U.UnpackString(dict, "platform");
		}
	}

	public class ResCheckVersion : APIObject
	{
		public const string Name= "resCheckVersion";
		
		/// <summary>
		/// The key strings below use the field names exactly as spelled. Renaming a field without
		/// changing its key string keeps the wire format, and changing the string breaks it.
		/// </summary>
		public int lastestAppVersion;
		public int lastestResourceVersion;
		// version of the client required by a vip server.
		public int requiredAppVersion;
		public string message = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// All three versions go out as plain ints, and message as a string that is empty unless
		/// set.
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("lastestAppVersion", this.lastestAppVersion);
			dict.Add("lastestResourceVersion", this.lastestResourceVersion);
			dict.Add("requiredAppVersion", this.requiredAppVersion);
			dict.Add("message", this.message);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.lastestAppVersion = U.UnpackInt(dict, "lastestAppVersion");
			this.lastestResourceVersion = U.UnpackInt(dict, "lastestResourceVersion");
			this.requiredAppVersion = U.UnpackInt(dict, "requiredAppVersion");
			this.message = U.UnpackString(dict, "message");
		}
	}

	public class PostContact : APIObject
	{
		public const string Name= "postContact";
		
		public string subject = string.Empty;
		public string body = string.Empty;
		// デバイス内部名
		public string device = string.Empty;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("subject", this.subject);
			dict.Add("body", this.body);
			dict.Add("device", this.device);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.subject = U.UnpackString(dict, "subject");
			this.body = U.UnpackString(dict, "body");
			this.device = U.UnpackString(dict, "device");
		}
	}

	public class ResPostContact : APIObject
	{
		public const string Name= "resPostContact";
		
		/// <summary>
		/// Packed as a boxed bool, so a receiver reading this key must expect a boolean rather than
		/// a number.
		/// </summary>
		public bool status;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("status", this.status);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.status = U.UnpackBool(dict, "status");
		}
	}

	public class GetContacts : APIObject
	{
		public const string Name= "getContacts";
		
		/// <summary>
		/// limit and offset are packed unchanged. For example, limit 20 with offset 40 gives limit
		/// → 20 and offset → 40, and no range is enforced here.
		/// </summary>
		public int limit;
		public int offset;
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("limit", this.limit);
			dict.Add("offset", this.offset);
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			this.limit = U.UnpackInt(dict, "limit");
			this.offset = U.UnpackInt(dict, "offset");
		}
	}

	public class ResGetContacts : APIObject
	{
		public const string Name= "resGetContacts";
		
		/// <summary>
		/// Packed the same way as ResGetLOVMaster.items, with each Contact nested as its own
		/// dictionary.
		/// </summary>
		public List<Contact> items = new List<Contact>();
		
		public string GetName() {
			return Name;
		}
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			// A null entry in items would make the lambda's PackValue call throw, so every element
			// must be non-null.
			dict.Add("items", this.items.ConvertAll(n => n.PackValue()));
			return dict;
		}
		public void UnpackValue (Dictionary<string, object> dict) {
			// U.UnpackObjectArray<Contact> must match Contact's key set, which is written in
			// Contact.PackValue.
			this.items = U.UnpackObjectArray<Contact>(dict, "items");
		}
	}

	public class Contact : APIObject
	{
		public const string Name= "Contact";
		
		/// <summary>
		/// This id is a long, unlike newsId, and is read with U.UnpackLong, so the sender and
		/// reader must both treat it as 64-bit.
		/// </summary>
		public long contactId;
		public int type;
		public int readFlg;
		public DateTime date = Const.DefaultTime;
		public string subject = string.Empty;
		
		public string GetName() {
			return Name;
		}
		/// <summary>
		/// Keys are added in a different order from the field declarations, which UnpackValue
		/// tolerates because it reads by key.
		/// </summary>
		public Dictionary<string, object> PackValue () {
			var dict = new Dictionary<string, object>();
			dict.Add("contactId", this.contactId);
			dict.Add("type", this.type);
			dict.Add("date", VIPNetworkHelper.ToString(this.date));
			dict.Add("subject", this.subject);
			dict.Add("readFlg", this.readFlg);
			return dict;
		}
		/// <summary>
		/// Each of the five keys written by PackValue is read back here with an unpack helper that
		/// matches the field's type.
		/// </summary>
		public void UnpackValue (Dictionary<string, object> dict) {
			this.contactId = U.UnpackLong(dict, "contactId");
			this.type = U.UnpackInt(dict, "type");
			this.date = U.UnpackDateTime(dict, "date");
			this.subject = U.UnpackString(dict, "subject");
			this.readFlg = U.UnpackInt(dict, "readFlg");
		}
	}
}
