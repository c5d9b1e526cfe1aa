/*
 * Converts network API objects into game and local storage types and back: profiles field by
 * field, script variables through numeric type codes, and messages into StoredMessage. Every
 * message conversion ends in ToMessage(Message), which works out the character and speaker by
 * comparing sender and receiver against the account's member id. It returns null for anything it
 * cannot place. Messages received over the socket start out unread. Messages the player is sending
 * get id -1, the current time and Sending status.
 */
using System;
using System.Collections.Generic;

using VIPNetworkAPI;
using NovelEngine;


public static class VIPConvert
{
	public static UpdateProfile ToAPIUpdateProfile(VIP.PlayerProfile from)
	{
		var to = new UpdateProfile();
		to.name = from.name;
		to.birthday = from.birthday;
		to.birthdayMask = from.birthdayMask;
		to.prefecture = from.prefecture;
		to.food = from.favoriteFood;
		to.hobby = from.hobby;
		to.color = from.favoriteColor;
		to.preference = from.typeOfPreference;
		to.personality = from.personality;
		return to;
	}

	public static VIP.PlayerProfile ToPlayerProfile(Profile from)
	{
		var to = new VIP.PlayerProfile();
		to.name = from.name;
		to.birthday = from.birthday;
		to.birthdayMask = from.birthdayMask;
		to.prefecture = from.prefecture;
		to.favoriteFood = from.food;
		to.hobby = from.hobby;
		to.favoriteColor = from.color;
		to.typeOfPreference = from.preference;
		to.personality = from.personality;
		return to;
	}

	public static Variable ToAPIVariable(KeyValuePair<string, VarEntry> from)
	{
		var to = new Variable();
		to.name = from.Key;
		switch (from.Value.Type) {
		case VarEntry.VarType.Integer:
			to.type = 1;
			to.intValue = from.Value.IntValue;
			break;
		case VarEntry.VarType.String:
			to.type = 2;
			to.stringValue = from.Value.StringValue;
			break;
		}
		return to;
	}

	public static VarEntry ToScriptVariable(Variable from)
	{
		switch (from.type) {
		case 1:
			return new VarEntry(from.intValue);
		case 2:
			return new VarEntry(from.stringValue);
		}
		// An unknown type code becomes the integer 0 rather than failing.
		return new VarEntry(0);
	}

	public static VIP.LOVCount ToLOVCount(Lov from)
	{
		var to = new VIP.LOVCount();
		to.freeCount = from.free;
		to.payedCount = from.payed;
		return to;
	}

	public static VIP.ItemStock ToItemStock(ItemStock from)
	{
		var to = new VIP.ItemStock();
		to.itemId = from.itemId;
		to.count = from.count;
		return to;
	}

	public static List<VIP.HomeEntry> ToHomeEntries(List<TalkHead> from)
	{
		var to = new List<VIP.HomeEntry>();
		foreach (var talk in from) {
			int charId = cSystem.VIPGameMgr.ToCharId(talk.charMemberId);
			// A talk whose member id maps to no known character is skipped, so the result can be
			// shorter than the input.
			if (charId == -1) {
				continue;
			}

			// Can be null when the last message cannot be converted; the entry is still added.
			var lastMessage = ToMessage(talk.lastMessage);
			to.Add(new VIP.HomeEntry() {
				charId = charId,
				lastMessage = lastMessage,
				unreadCount = talk.unreadCount,
			});
		}

		return to;
	}

	public static VIP.IAPProductData ToIAPProductData(LOVMaster from)
	{
		var product = new VIP.IAPProductData();
		product.productId = from.iapItemId;
		product.name = from.title;
		product.price = from.price;
		product.lovCount = from.lovCount;
		return product;
	}

    public static StoredMessage ToMessage(Message from)
    {
        var to = new StoredMessage();
        to.messageId = from.messageId;
        to.date = from.date;
        // A readFlg of 0 means unread; any other value counts as complete.
        to.status = (from.readFlg == 0 ? StoredMessage.Status.Unread : StoredMessage.Status.Complete);
        to.mode = from.mode;

        var game = cSystem.VIPGameMgr;
        int id = cSystem.PrefMgr.AccountData.MemberId;
        // For example, with account id 100, a message from 100 to 205 is the player's, with charId
        // = ToCharId(205); from 205 to 100 it is the character's. A message where neither id is
        // 100 yields null.
        if (from.fromMemberId == id) {
            to.charId = game.ToCharId(from.toMemberId);
            to.speaker = StoredMessage.Speaker.Player;
        } else if (from.toMemberId == id) {
            to.charId = game.ToCharId(from.fromMemberId);
            to.speaker = StoredMessage.Speaker.Character;
        } else {
            return null;
        }
        // A member id that maps to no character gives -1 and drops the message.
        if (to.charId == -1) {
            return null;
        }

        // Codes 1, 3 and 4 fill only the field their type uses; any other code yields null.
        switch (from.type) {
        case 1:
            to.type = StoredMessage.Type.Text;
            to.body = from.body;
            break;
        case 3:
            to.type = StoredMessage.Type.Stamp;
            to.stampId = from.stampId;
            break;
        case 4:
            to.type = StoredMessage.Type.Present;
            to.presentItemId = from.presentItemId;
            break;
        default:
            return null;
        }
        return to;
    }

	/// <summary>
	/// A text message received over the socket, copied into a Message with type 1 and readFlg 0 so
	/// it ends up Unread.
	/// </summary>
	public static StoredMessage ToMessage(SocketMessageTo from)
	{
		var message = new Message();
		message.type = 1;
		message.body = from.body;
		message.messageId = from.messageId;
		message.date = from.date;
		message.fromMemberId = from.fromMemberId;
		message.toMemberId = from.toMemberId;
		message.readFlg = 0;
		message.mode = from.mode;
		return ToMessage(message);
	}

	/// <summary>
	/// Same as the received-text case, but with type 3 and the stamp id.
	/// </summary>
	public static StoredMessage ToMessage(SocketStampTo from)
	{
		var message = new Message();
		message.type = 3;
		message.stampId = from.stampId;
		message.messageId = from.messageId;
		message.date = from.date;
		message.fromMemberId = from.fromMemberId;
		message.toMemberId = from.toMemberId;
		message.readFlg = 0;
		message.mode = from.mode;
		return ToMessage(message);
	}

	/// <summary>
	/// The text, stamp and present overloads below build an outgoing message and finish it in
	/// ToSendingMessage.
	/// </summary>
	public static StoredMessage ToMessage(SocketMessage from)
	{
		var message = new Message();
		message.type = 1;
		message.body = from.body;
		message.mode = from.mode;
		return ToSendingMessage(message, from.fromMemberId, from.toMemberId);
	}

	public static StoredMessage ToMessage(SocketStamp from)
	{
		var message = new Message();
		message.type = 3;
		message.stampId = from.stampId;
		message.mode = from.mode;
		return ToSendingMessage(message, from.fromMemberId, from.toMemberId);
	}

	public static StoredMessage ToMessage(SocketPresent from)
	{
		var message = new Message();
		message.type = 4;
		message.presentItemId = from.presentItemId;
		message.mode = from.mode;
		return ToSendingMessage(message, from.fromMemberId, from.toMemberId);
	}

	private static StoredMessage ToSendingMessage(Message msg, int fromMemberId, int toMemberId)
	{
		// -1 stands for "no server id yet" and keeps DatabaseService.AddMessage from storing it.
		msg.messageId = -1;
		msg.date = DateTime.Now;
		msg.fromMemberId = fromMemberId;
		msg.toMemberId = toMemberId;

		// ToMessage can return null, for example for an unknown character, and then null is
		// returned as is.
		var message = ToMessage(msg);
		if (message != null) {
			// Overrides the Unread status that ToMessage derived from readFlg.
			message.status = StoredMessage.Status.Sending;
		}
		return message;
	}
}
