// Stand-in for Unity's WWWForm (written fresh from Unity's documented behaviour): the headers and
// body of a form post. The game adds no fields, so the form is always the empty url-encoded one.
using System.Collections.Generic;

namespace UnityEngine
{
	public class WWWForm
	{
		public WWWForm() { }

		// A new dictionary each time, with the form's Content-Type.
		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		// The url-encoded fields: none.
		public byte[] data { get { return new byte[0]; } }
	}
}
