/*
 * Handles the Sollafen portal login and registration for the rest of the game. When the manager is
 * added, it reads every language's config from the XML file and picks either the real plugin
 * wrapper from a prefab or the dummy one, depending on CRGlobals.SOLLAFEN_CONNECTION_ENABLED. It
 * then initialises the wrapper with the config for the current language. Login and Register pass
 * through to the wrapper, whose success flags come back and are turned into COkResponse or error
 * responses. These are handed to delegateLoginResponse or delegateRegisterResponse, which callers
 * subscribe to before calling and unsubscribe from in their handler.
 */
using HarborMaster;
using System.Collections.Generic;
using UnityEngine;

namespace Dralavia.Plugins.Alvario
{
	public class CSollafenManager : CDralaviaManagerBase
	{
		private static CSollafenManager s_Instance;
		
		private ISollafenPluginWrapper m_sollafenWrapper;
		private CSollafenConfig m_curSollafenConfig;
		
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse>> delegateLoginResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse>>();
		public CDralaviaGenericDelegate<System.Action<CAsyncResponse>> delegateRegisterResponse = new CDralaviaGenericDelegate<System.Action<CAsyncResponse>>();
		
		/// <summary>
		/// Set to the success flag by both login and register responses, and cleared only by
		/// Logout.
		/// </summary>
		private bool m_bLoggedIn;
		
		private Dictionary<string, CSollafenConfig> m_sollafenConfigByLanguage = new Dictionary<string, CSollafenConfig>();
		
		public static CSollafenManager Instance
		{
			get
			{
				return s_Instance;
			}
		}
	    
		public bool IsLoggedIn
		{
			get
			{
				return m_bLoggedIn;
			}
		}
		
		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
			// The config must be loaded before GetSollafenConfig below, which reads the dictionary
			// filled here.
			LoadSollafenConfig();
			if (CRGlobals.SOLLAFEN_CONNECTION_ENABLED)
			{
				m_sollafenWrapper = CreateSollafenPluginWrapper();
			}
			else
			{
				m_sollafenWrapper = new CDummySollafenPluginWrapper();
			}
			CSollafenConfig upConfig = GetSollafenConfig();
			m_sollafenWrapper.Init(upConfig.appKey, upConfig.appSecret, upConfig.oauthHost);
		}
		
		/// <summary>
		/// The config is chosen once and cached, so a later language change does not switch it. A
		/// language without its own entry falls back to the default language. If the default
		/// language has no entry either, the dictionary indexer throws KeyNotFoundException.
		/// </summary>
		public CSollafenConfig GetSollafenConfig()
		{
			if (m_curSollafenConfig == null)
			{
				string curLanguage = CLanguageManager.Instance.twoLetterCode;
				if (m_sollafenConfigByLanguage.ContainsKey(curLanguage))
				{
					m_curSollafenConfig = m_sollafenConfigByLanguage[curLanguage];
				}
				else
				{
					CDralaviaDebug.LogWarning("There is no sollafen config for current language " + curLanguage + "! Falling back to sollafen config for default language.");
					curLanguage = CLanguageManager.Instance.defaultLanguageTwoLetterCode;
					m_curSollafenConfig = m_sollafenConfigByLanguage[curLanguage];
				}
			}
			return m_curSollafenConfig;
		}
		
		public void Login(string _username, string _password)
		{
			m_sollafenWrapper.OAuthLogin(_username, _password, OnOAuthLoginResponse);
		}
		
		public void Logout()
		{
			m_bLoggedIn = false;
		}
		
		private void OnOAuthLoginResponse(bool _success, string _error)
		{
			m_bLoggedIn = _success;
			CAsyncResponse response = null;
			if (_success)
			{
				response = new COkResponse();
			}
			else
			{
				_error = CMiscUtils.RemoveXmlMarkup(_error, " ");
				response = new CErrorResponse(CErrorResponse.ERR_SOLLAFEN_LOGIN, _error);
			}
			// If the delegate is not Valid, the response is dropped and only IsLoggedIn changes.
			if (delegateLoginResponse != null && delegateLoginResponse.Valid)
			{
				delegateLoginResponse.Invoke(response);
			}
		}
		
		public void Register(string _username, string _password, string _email)
		{
			m_sollafenWrapper.OAuthRegister(_username, _password, _email, OnOAuthRegisterResponse);
		}
		
		private void OnOAuthRegisterResponse(bool _success, string _error)
		{
			m_bLoggedIn = _success;
			CAsyncResponse response = null;
			if (_success)
			{
				response = new COkResponse();	
			}
			else
			{
				_error = CMiscUtils.RemoveXmlMarkup(_error, " ");
				// Register errors use CSollafenRegisterErrorResponse so that per-field messages
				// can be parsed out of the error text.
				response = new CSollafenRegisterErrorResponse(-53, _error);
			}
			if (delegateRegisterResponse != null && delegateRegisterResponse.Valid)
			{
				delegateRegisterResponse.Invoke(response);
			}
		}
		
		public string GetAccessToken()
		{
			return m_sollafenWrapper.GetAccessToken();
		}
		
		public string GetAccessTokenSecret()
		{
			return m_sollafenWrapper.GetAccessTokenSecret();
		}
		
		private ISollafenPluginWrapper CreateSollafenPluginWrapper()
		{
			string sollafenPluginWrapperPath = "SollafenPluginWrapper";
			GameObject pluginWrapperPb = (GameObject) Resources.Load(sollafenPluginWrapperPath);
			CDralaviaDebug.Assert(pluginWrapperPb != null, "Prefab " + sollafenPluginWrapperPath + " not found!");
			GameObject go = (GameObject) Object.Instantiate(pluginWrapperPb);
			CDralaviaDebug.Assert(go != null, "Prefab " + sollafenPluginWrapperPath + " could not be instantiated!");
			ISollafenPluginWrapper pluginWrapper = go.GetComponent(typeof(ISollafenPluginWrapper)) as ISollafenPluginWrapper;
			CDralaviaDebug.Assert(pluginWrapper != null, "Cannot find ISollafenPluginWrapper component on game object.");
			// Keeps the instantiated wrapper object alive across scene loads.
			Object.DontDestroyOnLoad(go);
			return pluginWrapper;			
		}
		
		private void LoadSollafenConfig()
		{
			// The path is built from the project's Assets folder and
			// CRGlobals.SOLLAFEN_CONFIG_FILE, rather than loaded through Resources like the plugin
			// prefab.
			string configFilePath = "Assets/Resources/Data/" + CRGlobals.SOLLAFEN_CONFIG_FILE;
			CDralaviaDebug.Log("Loading sollafen config file: " + configFilePath);
			Dralavia.Xml.XmlNode xml = CMiscUtils.LoadXmlFromFile(configFilePath);
			foreach (Dralavia.Xml.XmlNode childNode in xml.ChildNodes)
			{
				// Only element children named config are read; comments, text and other elements
				// are skipped.
				if (childNode.NodeType == Dralavia.Xml.XmlNodeType.Element && childNode.Name == "config")
				{
					CSollafenConfig configData = new CSollafenConfig(childNode);
					m_sollafenConfigByLanguage[configData.language] = configData;	
				}
			}
		}
		
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}
	}
}
