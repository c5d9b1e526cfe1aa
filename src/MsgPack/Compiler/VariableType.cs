using System.CodeDom.Compiler;
using System.Security.Cryptography;

namespace MsgPack.Compiler
{
	/// <summary>
	/// Define types for visibilities on emitting code.
	/// </summary>
	public enum VariableType : int
	{
		/// <summary>
		/// Local variable.
		/// </summary>
		Local = 0,
		/// <summary>
		/// Argument variable.
		/// </summary>
		Arg
	}
}
