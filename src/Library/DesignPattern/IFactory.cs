namespace Library.DesignPattern
{
	/// <summary>
	/// About this class, see comment below.
	/// http://stackoverflow.com/a/3336598
	/// </summary>
	internal interface IFactory<Base, RTTI>
	{
		Base Create(RTTI rtti);

		/// <summary>
		/// Takes obj by ref, so the implementation can reset the caller's variable.
		/// </summary>
		void Destroy(ref Base obj);
	}
}
