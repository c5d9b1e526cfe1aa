// Stand-in for SQLite4Unity3d's [PrimaryKey] (written fresh from sqlite-net's documented behaviour; SQLite4Unity3d is sqlite-net): the served sqlite-net-pcl keeps one row per key value.
namespace SQLite4Unity3d
{
	// Marks the property that keys the table. sqlite-net-pcl takes only its own PrimaryKeyAttribute
	// type as a primary key (a subclass is not looked at), but it honours subclasses of its
	// UniqueAttribute: the column gets a UNIQUE index, so InsertOrReplace replaces the row of the
	// same key, as with a primary key. (No SQL primary key: Get/Find/Update/Delete by key are not
	// given; the game calls none of them.)
	public class PrimaryKeyAttribute : SQLite.UniqueAttribute { }
}
