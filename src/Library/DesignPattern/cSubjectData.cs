using System.Collections.Generic;
using Library.Common;

namespace Library.DesignPattern.cSubjectData
{
	/// <summary>
	/// One notice a subject sends: the command and the arguments given with it.
	/// </summary>
	public class cData
	{
		public cData(cnxDefine.eSendType command, object[] argument)
		{
			Command = command;
			Argument = argument;
		}

		public cnxDefine.eSendType Command { get; private set; }
		public object[] Argument { get; private set; }

		/// <summary>
		/// The argument at the index, or null when there is none.
		/// </summary>
		public object this[int index]
		{
			get { return (Argument != null && 0 <= index && index < Argument.Length) ? Argument[index] : null; }
		}
	}

	/// <summary>
	/// The notices a subject holds until SendSubject hands them to its observers.
	/// </summary>
	public class cDataList
	{
		List<cData> m_List = new List<cData>();

		/// <summary>
		/// Stores the argument array as given, so observers can test its type.
		/// </summary>
		public void Add(cnxDefine.eSendType command, params object[] argument)
		{
			m_List.Add(new cData(command, argument));
		}

		public void Clear() { m_List.Clear(); }
		public int Count() { return m_List.Count; }
		public cData this[int index] { get { return m_List[index]; } }
	}
}
