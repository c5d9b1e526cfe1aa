using UnityEngine;
using UnityEngine.UI;

namespace Library.Common
{
	/// <summary>
	/// Localizable化させる
	/// </summary>
	/// <status>completed</status>
	public interface ILocazable
	{
		/// <summary>
		/// Takes no arguments, so the implementation has to obtain any language setting on its own.
		/// </summary>
		void Localize();
	}

}
