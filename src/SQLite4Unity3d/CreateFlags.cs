using System;

namespace SQLite4Unity3d
{
	[Flags]
	public enum CreateFlags
	{
		None = 0,
		ImplicitPK = 1, // create a primary key for field id
		ImplicitIndex = 2, // create an index for fields ending in ...Id
		/// <summary>
		/// AllImplicit is 3, which is ImplicitPK | ImplicitIndex; it does not include AutoIncPK
		/// (4).
		/// </summary>
		AllImplicit = 3, // do both above

		AutoIncPK = 4  // force PK field to be auto inc
	}
}
