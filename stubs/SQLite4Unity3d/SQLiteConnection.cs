// Stand-in for SQLite4Unity3d's SQLiteConnection (written fresh from sqlite-net's documented behaviour; SQLite4Unity3d is sqlite-net): the served sqlite-net-pcl does the work, under SQLite4Unity3d's names.
namespace SQLite4Unity3d
{
	// sqlite-net's connection; its nested ColumnInfo, GetMapping, GetTableInfo, CreateTable, DropTable,
	// InsertOrReplace, Execute and Table<T>() are inherited.
	public class SQLiteConnection : SQLite.SQLiteConnection
	{
		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks)
			: base(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks) { }
	}

	// SQLite's open flags (the values of sqlite3_open_v2), the ones the game passes.
	[System.Flags]
	public enum SQLiteOpenFlags
	{
		ReadWrite = 2,
		Create = 4,
	}
}
