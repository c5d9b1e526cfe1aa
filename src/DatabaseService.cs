/*
 * Stores chat messages in an SQLite file in the persistent directory through a single connection
 * opened on construction. Call SetupDB before reading or writing so the StoredMessage table
 * exists. Messages are keyed by messageId and read back per character, newest first. Close ends
 * use of the instance; DeleteDatabaseFile removes the same file the constructor opens.
 */
using SQLite4Unity3d;
using System.Collections.Generic;


public class DatabaseService
{
    private const string Filename = "database";

    private SQLiteConnection connection;

    public DatabaseService()
    {
        // Opens read-write and creates the file if it does not exist yet.
        connection = new SQLiteConnection(GetFilePath(), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
    }
    
    public void SetupDB(bool forceCreate = false)
    {
        // Forcing drops the table, so every stored message is lost.
        if (forceCreate) {
            connection.DropTable<StoredMessage>();
            connection.CreateTable<StoredMessage>();
        } else {
            var mapping = connection.GetMapping<StoredMessage>();
            List<SQLiteConnection.ColumnInfo> columns = connection.GetTableInfo(mapping.TableName);
            // Migration
            if (columns.Count == 0) {
                connection.CreateTable<StoredMessage>();
            }
        }
    }
    
    public void Close()
    {
        connection.Close();
        // Any later call on this instance fails on the null connection; construct a new service to
        // reopen.
        connection = null;
    }
    
    private static string GetFilePath()
    {
        var filename = cPreferenceManager.GetFilename(Filename);
        return Utils.PathCombineSlash(cSystem.IOMgr.GetDirectory(cIOManager.eDirectory.Persitent), filename);
    }
    
    public static void DeleteDatabaseFile()
    {
        var path = GetFilePath();
        if (System.IO.File.Exists(path)) {
            System.IO.File.Delete(path);
        }
    }

    public void AddMessage(StoredMessage message)
    {
        // Messages still being sent carry -1 (see VIPConvert.ToSendingMessage) and are refused
        // until the server supplies a real id.
        if (message.messageId == -1){
            Log.Error("invalid message id");
            return;
        }

        // messageId is the primary key, so a message with an existing id overwrites the stored
        // row.
        connection.InsertOrReplace(message);
    }

    public IEnumerable<StoredMessage> GetMessages(int charId, int limit)
    {
        // Sorting by messageId descending puts the newest message first, and at most limit rows
        // come back.
        return connection.Table<StoredMessage>().Where(n => n.charId == charId).OrderByDescending(n => n.messageId).Take(limit);
    }

    public IEnumerable<StoredMessage> GetOlderMessages(int charId, int limit, long lastestMessageId)
    {
        // Pages backwards with a strict less-than: with ids 1 to 10, GetMessages(c, 3) gives 10,
        // 9, 8, and passing 8 here with limit 3 gives 7, 6, 5.
        return connection.Table<StoredMessage>().Where(n => n.charId == charId && n.messageId < lastestMessageId).OrderByDescending(n => n.messageId).Take(limit);
    }

    public int MessageCount(int charId)
    {
        return connection.Table<StoredMessage>().Where(n => n.charId == charId).Count();
    }

    public void DeleteMessageByCharId(int charId)
    {
        // Raw SQL, so the table name must match the StoredMessage mapping.
        connection.Execute("delete from StoredMessage where charId = ?", charId);
    }
}
