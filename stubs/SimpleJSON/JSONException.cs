// Stands in for the SimpleJSON library's node classes: the error a node throws for a missing member or a value of the wrong kind.
using System;

namespace SimpleJSON
{
	public class JSONException : Exception
	{
		public JSONException(string _message) : base(_message)
		{
		}
	}
}
