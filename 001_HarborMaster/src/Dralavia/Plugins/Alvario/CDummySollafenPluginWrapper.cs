/*
 * Implements ISollafenPluginWrapper with no backend. Login and register report success with an
 * empty error, and the callback is handed to CTweenUtils.CallDelayed rather than called directly.
 * The token, secret and portal id getters return empty strings. CSollafenManager uses this class
 * when the Sollafen connection is disabled.
 */
using System;

namespace Dralavia.Plugins.Alvario
{
	public class CDummySollafenPluginWrapper : ISollafenPluginWrapper
	{
		public void Init(string _consumerKey, string _consumerSecret, string _portalUri)
		{
		}
		public void OAuthLogin(string _username, string _password, OnOAuthLoginResponeDelegate _callback)
		{
			CTweenUtils.CallDelayed(delegate
			{
				_callback(true, String.Empty);
			});
		}
		public void OAuthRegister(string _username, string _password, string _email, OnOAuthRegisterResponeDelegate _callback)
		{
			CTweenUtils.CallDelayed(delegate
			{
				_callback(true, String.Empty);
			});
		}
		public string GetAccessToken()
		{
			return string.Empty;
		}
		public string GetAccessTokenSecret()
		{
			return string.Empty;
		}
		public string GetPortalId()
		{
			return string.Empty;
		}
	}
}
