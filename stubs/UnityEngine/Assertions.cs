// Stand-in for UnityEngine.Assertions: the exception an assertion throws.
using System;

namespace UnityEngine.Assertions
{
	public partial class AssertionException : Exception
	{
		string m_UserMessage;

		public AssertionException(string message, string userMessage) : base(message)
		{
			m_UserMessage = userMessage;
		}

		public override string Message
		{
			get
			{
				string m = base.Message;
				if (m_UserMessage != null)
					m = m_UserMessage + "\n" + m;
				return m;
			}
		}
	}

	public partial class AssertionFailedException : AssertionException
	{
		public AssertionFailedException(string message) : base(message, null)
		{
		}

		public AssertionFailedException(string message, string userMessage) : base(message, userMessage)
		{
		}
	}
}
