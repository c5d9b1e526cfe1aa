using System;
using UnityEngine;

namespace Library.Common
{
	/// <summary>
	/// 無限スクロールの初期化用インターフェース
	/// </summary>
	/// 
	/// <status>completed</status>
	public interface IInfiniteScrollSetup
	{

		/// <summary>
		/// The on post setup items.
		/// </summary>
		void OnPostSetupItems();

		/// <summary>
		/// The on update item.
		/// </summary>
		/// <param name='itemCount'>
		/// Item count.
		/// </param>
		/// <param name='obj'>
		/// Object.
		/// </param>
		void OnUpdateItem(int itemCount, GameObject obj);

		/// <summary>
		/// Ons the center changed.
		/// </summary>
		/// <param name='obj'>
		/// Object.
		/// </param>
		void OnCenterChanged(GameObject obj);
	}
}
