/*
 * Error response for a failed Sollafen registration. It also tries to read the error text as JSON
 * and keeps per-field messages for name, pass and email, with any trailing markup cut off.
 */
using HarborMaster;
using SimpleJSON;

using System;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenRegisterErrorResponse : CErrorResponse
	{
		public const string NAME = "SollafenRegisterErrorResponse";
		
		public string usernameError;
		public string passwordError;
		public string mailError;
	
		public CSollafenRegisterErrorResponse(int _errorCode, string _errorText) : base(_errorCode, _errorText)
		{
			// Any exception while parsing is swallowed and the three fields stay null, so
			// HasAnyInputParameterErrors then returns false.
			try
			{	
				JSONNode json = JSON.Parse(_errorText);
				if (json != null)
				{
					usernameError = FilterErrorMessage(json["name"].Value);
					passwordError = FilterErrorMessage(json["pass"].Value);
					mailError = FilterErrorMessage(json["email"].Value);
				}				
			}
			catch (Exception)
			{
				
			}
		}
		
		public bool HasAnyInputParameterErrors
		{
			get
			{
				return (!string.IsNullOrEmpty(usernameError) || !string.IsNullOrEmpty(passwordError) || !string.IsNullOrEmpty(mailError));
			}
		}
		
		private string FilterErrorMessage(string _message)	// cuts off any html markup the portal appends to the message,
		{													// so it does not appear on the UI.
			// Example: "Name taken<br>" becomes "Name taken", and text with no '<' is returned
			// unchanged.
			int startIndexOfTag = _message.IndexOf('<');
			if (startIndexOfTag > -1)
			{
				_message = _message.Substring(0, startIndexOfTag);
			}
			return _message;
		}
	}
}
