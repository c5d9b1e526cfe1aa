/*
 * Turns raw server replies into a ConvertResult holding parsed data and an error list. ReadAPI
 * decodes the bytes and logs a dump to a date-split network file. It then takes out error entries
 * at the top level and one level down, removing them from the decoded map, and parses what
 * remains. A FormatException becomes a single error with code 500 and a null response.
 * ReadResourceManifest unpacks an asset bundle manifest directly and leaves error null.
 */
using System.Collections.Generic;
using MsgPack;
using Library.Common;
using System.Linq;

/// <summary>
/// cVIPServerConnectのコンバータ
/// </summary>
public static class cVIPServerConnectConverter {
	#region inner classes

	/// <summary>
	/// 変換済みデータ
	/// </summary>
	public struct ConvertResult {
		public object response;						// レスポンスデータの変換済みデータ
		/// <summary>
		/// Stays null when decoding succeeds and no error entry is found.
		/// </summary>
		public List< VIPNetworkAPI.APIObject > error;	// エラーデータの変換済みデータ
	} // class ConvertResult

	#endregion // inner classes



	#region public functions

	/// <summary>
	/// VIPNetworkAPI リクエストのレスポンスの変換を行う
	/// </summary>
	public static ConvertResult		ReadAPI( byte[] bytes ) {
		List< VIPNetworkAPI.APIObject >	response = null;
		List< VIPNetworkAPI.APIObject >	error = null;

		try {
			var source = VIPNetworkHelper.Decode( bytes );

			// データが空？
			if( source == null ) {
				// 先頭１byteで最大64byte出力
				var x = string.Join( ",", bytes.Take( 64 ).Select( n => n.ToString() ).ToArray() );
				throw new System.FormatException( "no data:" + bytes.Length + ":" + x );
			}

			// Debug
			Log.InfoToFile(
				"Network",
				Log.MakeString(
					n => {
						n.AppendLine( "receive" );
						n.AppendLine( VIPNetworkHelper.Dump( source ) );
					}
				),
				separateByDate: true
			);

			// Error entries are removed from source here, so the parser sees only the remaining
			// data.
			ParseError( source, ref error );

			response = VIPNetworkAPI.Parser.Parse( source );
		} catch( System.FormatException e ) {
			Log.Error( e.ToString() );
			Utils.AddToList< VIPNetworkAPI.APIObject >(
				new VIPNetworkAPI.Error {
					error = 500,	// ここだけ特別
					reason = e.ToString(),
				},
				ref error
			);
		}


		return new ConvertResult() {
			response	= response,
			error		= error,
		};
	} // func cVIPServerConnectConverter.ReadAPI



	/// <summary>
	/// エラーデータを変換する
	/// </summary>
	private static void		ParseError( Dictionary< string, object > source, ref List< VIPNetworkAPI.APIObject > errors ) {
		// Keys are collected and removed after the loop because removing entries from a Dictionary
		// during foreach would throw.
		List< string >	removeKeys = null;

		// アセットバンドル名が存在しなかった場合対策。発生するエラーはMsgPackで返却されるため、文字列にして変数に突っ込めない
		foreach( var p in source ) {
			// 直下のエラー
			if( p.Key == "error" ) {
				var error = new VIPNetworkAPI.Error();
				error.UnpackValue( source );

				Utils.AddToList< VIPNetworkAPI.APIObject >(
					error,
					ref errors
				);

				Utils.AddToList( p.Key, ref removeKeys );
			}

			// 一個下の階層のエラー
			var child = p.Value as Dictionary< string, object >;
			if( child != null ) {
				foreach( var x in child ) {
					if( x.Key == "error" ) {
						var error = new VIPNetworkAPI.Error();
						error.UnpackValue( child );
						error.reason = x.Key + ": " + System.Convert.ToString( error.reason );

						Utils.AddToList< VIPNetworkAPI.APIObject >(
							error,
							ref errors
						);

						// A nested error removes the whole parent key, not only its error entry;
						// its reason gets the key as a prefix, so a reason "x" becomes "error: x".
						Utils.AddToList( p.Key, ref removeKeys );
					}
				}
			}
		}

		if( removeKeys != null ) {
			foreach( var p in removeKeys ) {
				source.Remove( p );
			}
		}
	} // func cVIPServerConnectConverter.ParseError



	/// <summary>
	/// アセットバンドル一覧リストの変換を行う
	/// </summary>
	public static ConvertResult		ReadResourceManifest( byte[] bytes ) {
		var un = new ObjectPacker();
		var response = un.Unpack< cDatabaseManager.cAssetBundleManifestInfo >( cSystem.IOMgr.AnalyzeBytes( bytes, true, true ) );

		return new ConvertResult() { response = response };
	} // func cVIPServerConnectConverter.ReadResourceManifest

	#endregion // public functions
} // class
