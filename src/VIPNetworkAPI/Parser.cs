/*
 * Turns unpacked message data into typed API objects. The list overload walks a dictionary keyed
 * by message name, the name overload maps each known name to its concrete type, and Create builds
 * that type and lets it fill itself from a nested dictionary through UnpackValue. Names are
 * case-sensitive, so "message" and "Message" build different types. An unknown name, or a value
 * that is not a string-keyed dictionary, yields null, and the list overload drops it, so its
 * result holds only entries that were both recognised and dictionary-shaped.
 */
using System.Collections.Generic;

namespace VIPNetworkAPI {
  public static class Parser {
	//parser
	public static APIObject Parse(string name, object source) {
	  // Matching is exact on the key string. Request names and their "res" responses each get a
	  // case, and capitalised nouns such as "News", "Contact" or "Gift" build item types. A type
	  // without a case here is silently ignored when it arrives.
	  switch (name) {
	  case "getDomain": return Create<GetDomain>(source);
	  case "resGetDomain": return Create<ResGetDomain>(source);
	  case "createMember": return Create<CreateMember>(source);
	  case "resCreateMember": return Create<ResCreateMember>(source);
	  case "transferMember": return Create<TransferMember>(source);
	  case "resTransferMember": return Create<ResTransferMember>(source);
	  case "getNews": return Create<GetNews>(source);
	  case "resGetNews": return Create<ResGetNews>(source);
	  case "News": return Create<News>(source);
	  case "getNewsDetail": return Create<GetNewsDetail>(source);
	  case "resGetNewsDetail": return Create<ResGetNewsDetail>(source);
	  case "login": return Create<Login>(source);
	  case "resLogin": return Create<ResLogin>(source);
	  case "getTransferCode": return Create<GetTransferCode>(source);
	  case "resGetTransferCode": return Create<ResGetTransferCode>(source);
	  case "renewTransferCode": return Create<RenewTransferCode>(source);
	  case "resRenewTransferCode": return Create<ResRenewTransferCode>(source);
	  case "getLOVMaster": return Create<GetLOVMaster>(source);
	  case "resGetLOVMaster": return Create<ResGetLOVMaster>(source);
	  case "LOVMaster": return Create<LOVMaster>(source);
	  case "iap": return Create<Iap>(source);
	  case "resIap": return Create<ResIap>(source);
	  case "checkVersion": return Create<CheckVersion>(source);
	  case "resCheckVersion": return Create<ResCheckVersion>(source);
	  case "postContact": return Create<PostContact>(source);
	  case "resPostContact": return Create<ResPostContact>(source);
	  case "getContacts": return Create<GetContacts>(source);
	  case "resGetContacts": return Create<ResGetContacts>(source);
	  case "Contact": return Create<Contact>(source);
	  case "getContactDetail": return Create<GetContactDetail>(source);
	  case "resGetContactDetail": return Create<ResGetContactDetail>(source);
	  case "getGameMaster": return Create<GetGameMaster>(source);
	  case "resGetGameMaster": return Create<ResGetGameMaster>(source);
	  case "getGameData": return Create<GetGameData>(source);
	  case "resGetGameData": return Create<ResGetGameData>(source);
	  case "lov": return Create<Lov>(source);
	  case "ItemStock": return Create<ItemStock>(source);
	  case "profile": return Create<Profile>(source);
	  case "newestNewsId": return Create<NewestNewsId>(source);
	  case "Closeness": return Create<Closeness>(source);
	  case "Variable": return Create<Variable>(source);
	  case "TalkHead": return Create<TalkHead>(source);
	  case "getGifts": return Create<GetGifts>(source);
	  case "resGetGifts": return Create<ResGetGifts>(source);
	  case "Gift": return Create<Gift>(source);
	  case "pullGifts": return Create<PullGifts>(source);
	  case "resPullGifts": return Create<ResPullGifts>(source);
	  case "updateProfile": return Create<UpdateProfile>(source);
	  case "resUpdateProfile": return Create<ResUpdateProfile>(source);
	  case "buyItem": return Create<BuyItem>(source);
	  case "resBuyItem": return Create<ResBuyItem>(source);
	  case "updateVariables": return Create<UpdateVariables>(source);
	  case "resUpdateVariables": return Create<ResUpdateVariables>(source);
	  case "getSocketKey": return Create<GetSocketKey>(source);
	  case "resGetSocketKey": return Create<ResGetSocketKey>(source);
	  case "Message": return Create<Message>(source);
	  case "getUnreadMessage": return Create<GetUnreadMessage>(source);
	  case "resGetUnreadMessage": return Create<ResGetUnreadMessage>(source);
	  case "getMessage": return Create<GetMessage>(source);
	  case "resGetMessage": return Create<ResGetMessage>(source);
	  case "didReadMessage": return Create<DidReadMessage>(source);
	  case "resDidReadMessage": return Create<ResDidReadMessage>(source);
	  case "getEventTalkState": return Create<GetEventTalkState>(source);
	  case "resGetEventTalkState": return Create<ResGetEventTalkState>(source);
	  case "EventTalkObject": return Create<EventTalkObject>(source);
	  case "endOfScenario": return Create<EndOfScenario>(source);
	  case "resEndOfScenario": return Create<ResEndOfScenario>(source);
	  case "endOfStill": return Create<EndOfStill>(source);
	  case "resEndOfStill": return Create<ResEndOfStill>(source);
	  case "debugSetFreeLOV": return Create<DebugSetFreeLOV>(source);
	  case "resDebugSetFreeLOV": return Create<ResDebugSetFreeLOV>(source);
	  case "requestDate": return Create<RequestDate>(source);
	  case "resRequestDate": return Create<ResRequestDate>(source);
	  case "cancelRequestDate": return Create<CancelRequestDate>(source);
	  case "resCancelRequestDate": return Create<ResCancelRequestDate>(source);
	  case "playDate": return Create<PlayDate>(source);
	  case "resPlayDate": return Create<ResPlayDate>(source);
	  case "refuseDate": return Create<RefuseDate>(source);
	  case "resRefuseDate": return Create<ResRefuseDate>(source);
	  case "continueDate": return Create<ContinueDate>(source);
	  case "resContinueDate": return Create<ResContinueDate>(source);
	  case "exitDate": return Create<ExitDate>(source);
	  case "resExitDate": return Create<ResExitDate>(source);
	  case "error": return Create<Error>(source);
	  // Lower-case "message", "stamp", "present" and the date-control names below build Socket*
	  // types, distinct from the capitalised "Message" case above, so the key's case alone decides
	  // which class is built.
	  case "message": return Create<SocketMessage>(source);
	  case "resMessage": return Create<SocketResMessage>(source);
	  case "stamp": return Create<SocketStamp>(source);
	  case "resStamp": return Create<SocketResStamp>(source);
	  case "present": return Create<SocketPresent>(source);
	  case "resPresent": return Create<SocketResPresent>(source);
	  case "messageTo": return Create<SocketMessageTo>(source);
	  case "resMessageTo": return Create<SocketResMessageTo>(source);
	  case "stampTo": return Create<SocketStampTo>(source);
	  case "resStampTo": return Create<SocketResStampTo>(source);
	  case "authorizePlayDate": return Create<SocketAuthorizePlayDate>(source);
	  case "rejectRequestDate": return Create<SocketRejectRequestDate>(source);
	  case "cancelAuthorizePlayDate": return Create<SocketCancelAuthorizePlayDate>(source);
	  case "endOfDate": return Create<SocketEndOfDate>(source);
	  case "cancelContinuableDate": return Create<SocketCancelContinuableDate>(source);
	  case "successfulDateAction": return Create<SocketSuccessfulDateAction>(source);
   	  }
	  // Reached when no case matched; this null is the signal the list overload uses to skip the
	  // entry.
	  return null;
	}

	/// <summary>
	/// Each key of the outer dictionary names one API object and its value holds that object's
	/// fields. For example, {"resLogin": {...}, "error": {...}} gives a ResLogin and an Error, in
	/// the dictionary's enumeration order.
	/// </summary>
	public static List<APIObject> Parse(Dictionary<string, object> source) {
	  var objs = new List<APIObject>();
	  foreach (var kv in source) {
		var obj = Parse(kv.Key, kv.Value);
		// A null here means an unknown key or a non-dictionary value. Skipping it keeps nulls out
		// of the list, so an empty or wholly unknown source returns an empty list rather than
		// null.
		if (obj != null) objs.Add(obj);
	  }
	  return objs;
	}

	//template
	private static T Create<T>(object source) where T: class, APIObject, new() {
	  // The is-check rejects values that unpacked as lists, scalars or null; a null value fails
	  // it, so Create returns null instead of throwing.
	  if (source is Dictionary<string, object>) {
		var data = source as Dictionary<string, object>;
		// The new() constraint lets each concrete type be built without arguments. The object then
		// reads its own fields from the dictionary, so Create needs no knowledge of any field
		// layout.
		var obj = new T();
		obj.UnpackValue(data);
		return obj;
	  }
	  return null;
	}
  }
}
