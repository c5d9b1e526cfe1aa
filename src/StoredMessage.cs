/*
 * A chat message row as stored by DatabaseService, keyed by messageId. Type values match the
 * numeric message type codes that VIPConvert.ToMessage maps from the network Message. The body,
 * stampId or presentItemId field is set depending on that type.
 */
using System;
using SQLite4Unity3d;


public class StoredMessage 
{
    public enum Speaker {
        Player,
        Character,
    }

    public enum Type {
        /// <summary>
        /// Numbering has a gap at 2 because each value equals the network type code.
        /// </summary>
        Text = 1,
        Stamp = 3,
        Present = 4,
    }

    public enum Status {
        Unknown,
        Sending,
        SendFailed,
        Unread,
        Complete,
    }

    public StoredMessage() {}

    /// <summary>
    /// A value of -1 marks a message not yet confirmed by the server.
    /// </summary>
    [PrimaryKey]
    public long messageId { get; set; }
    public DateTime date { get; set; }
    public int charId { get; set; }
    public Speaker speaker { get; set; }
    public Type type { get; set; }
	public string body { get; set; }
	public int stampId { get; set; }
    public int presentItemId { get; set; }
    public Status status { get; set; }
    public int mode { get; set; }
}
