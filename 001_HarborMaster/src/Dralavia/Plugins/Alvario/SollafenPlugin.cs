/*
 * Declares the wrapper contract for an OAuth portal plugin: Init takes a consumer key, consumer
 * secret and portal URI. Login and register report success, or an error string, through the
 * callbacks declared here. Getters return the access token, its secret and the portal id.
 */
using UnityEngine;

using Dralavia;

using HarborMaster.Generals;

namespace Dralavia.Plugins.Alvario
{
	public delegate void OnOAuthLoginResponeDelegate(bool _success, string _error);
	public delegate void OnOAuthRegisterResponeDelegate(bool _success, string _error);
	
    public interface ISollafenPluginWrapper
    {
        void Init(string _consumerKey, string _consumerSecret, string _portalUri);

        void OAuthLogin(string _username, string _password, OnOAuthLoginResponeDelegate _callback);
		void OAuthRegister(string _username, string _password, string _email, OnOAuthRegisterResponeDelegate _callback);

        string GetAccessToken();
        string GetAccessTokenSecret();

        string GetPortalId();
    }
}
