/*
 * Reads one config element of the Sollafen config file into plain string fields. The language
 * comes from the id attribute and every other value from the inner text of a named child element.
 * CSollafenManager builds one of these per config element, keys them by language, and passes
 * appKey, appSecret and oauthHost to the plugin wrapper's Init.
 */
using Dralavia.Xml;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenConfig
	{
        public string language;
		public string oauthHost;
		public string appId;
		public string appKey;
		public string appSecret;
		public string urlImprint;
		public string urlTos;
		public string urlPrivacy;
		public string urlPasswordResend;
		public string urlSupport;
		public string paymentGameId;
		public string portalGameId;
		
		/// <summary>
		/// All parsing happens in the constructor. FromXmlNode can be called again to overwrite
		/// every field from another node.
		/// </summary>
		public CSollafenConfig(XmlNode _node)
		{
			FromXmlNode(_node);
		}
		
		public void FromXmlNode(XmlNode _Node)
		{
            // The language code comes from the "id" attribute and becomes the lookup key in
            // CSollafenManager. A second node with the same id replaces the first.
            this.language               = _Node.Attributes.GetNamedItemSafe("id").InnerText;   
			this.paymentGameId			= _Node.ChildNodes.GetNamedItemSafe("payment_game_id").InnerText;   
			this.portalGameId			= _Node.ChildNodes.GetNamedItemSafe("portal_game_id").InnerText;   
			this.oauthHost				= _Node.ChildNodes.GetNamedItemSafe("oauth_host").InnerText;   
			// The three app fields read elements whose names start with upp_, so these XML names
			// differ from the field names.
			this.appId					= _Node.ChildNodes.GetNamedItemSafe("upp_app_id").InnerText;   
			this.appKey					= _Node.ChildNodes.GetNamedItemSafe("upp_app_key").InnerText;   
			this.appSecret				= _Node.ChildNodes.GetNamedItemSafe("upp_app_secret").InnerText;   
			this.urlImprint    			= _Node.ChildNodes.GetNamedItemSafe("url_imprint").InnerText;
			this.urlTos					= _Node.ChildNodes.GetNamedItemSafe("url_tos").InnerText;
			this.urlPrivacy				= _Node.ChildNodes.GetNamedItemSafe("url_privacy").InnerText;
			this.urlPasswordResend     = _Node.ChildNodes.GetNamedItemSafe("url_password_resend").InnerText;
			this.urlSupport            = _Node.ChildNodes.GetNamedItemSafe("url_support").InnerText;	
		}
	}
}
