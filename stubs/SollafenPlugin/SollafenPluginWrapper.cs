// Stand-in for the portal sign-in plugin, the component of the game's "SollafenPluginWrapper" prefab (ISollafenPluginWrapper): it keeps the portal accounts registered on this machine (name, password hash) in the persistent folder, answers a login or register in the next frame, and gives a signed-in account a token made from its name, so the same portal name signs in to the same game account again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Dralavia.Plugins.Alvario;
using UnityEngine;

namespace SollafenPlugin
{
	public class SollafenPluginWrapper : MonoBehaviour, ISollafenPluginWrapper
	{
		private string m_token = string.Empty;
		private string m_secret = string.Empty;
		private string m_portalId = string.Empty;

		public void Init(string _consumerKey, string _consumerSecret, string _portalUri)
		{
			m_token = m_secret = m_portalId = string.Empty;
		}

		/// <summary>
		/// Succeeds for a registered name with its password; an unknown name or a wrong password fails.
		/// </summary>
		public void OAuthLogin(string _username, string _password, OnOAuthLoginResponeDelegate _callback)
		{
			string stored;
			bool success = Accounts().TryGetValue(_username ?? string.Empty, out stored) && stored == Hash(_password ?? string.Empty);
			SignIn(success ? _username : null);
			StartCoroutine(Answer(delegate { _callback(success, success ? string.Empty : "Wrong user name or password."); }));
		}

		/// <summary>
		/// A new name with a password and an e-mail address is registered and signed in; else the error names the
		/// fields, as {"name", "pass", "email"}.
		/// </summary>
		public void OAuthRegister(string _username, string _password, string _email, OnOAuthRegisterResponeDelegate _callback)
		{
			Dictionary<string, string> accounts = Accounts();
			string nameError = string.IsNullOrEmpty(_username) ? "Enter a name." : accounts.ContainsKey(_username) ? "This name is taken." : null;
			string passError = string.IsNullOrEmpty(_password) ? "Enter a password." : null;
			string mailError = string.IsNullOrEmpty(_email) || !_email.Contains("@") ? "Enter an e-mail address." : null;
			bool success = nameError == null && passError == null && mailError == null;
			if (success)
			{
				File.AppendAllText(AccountsPath(), _username + "\t" + Hash(_password) + "\n");
			}
			SignIn(success ? _username : null);
			SimpleJSON.JSONClass error = new SimpleJSON.JSONClass();
			foreach (KeyValuePair<string, string> field in new Dictionary<string, string> { { "name", nameError }, { "pass", passError }, { "email", mailError } })
			{
				if (field.Value != null)
				{
					error[field.Key] = field.Value;
				}
			}
			StartCoroutine(Answer(delegate { _callback(success, success ? string.Empty : error.ToString()); }));
		}

		public string GetAccessToken()
		{
			return m_token;
		}

		public string GetAccessTokenSecret()
		{
			return m_secret;
		}

		public string GetPortalId()
		{
			return m_portalId;
		}

		private void SignIn(string _username)
		{
			m_token = _username == null ? string.Empty : Hash("token:" + _username.ToLowerInvariant());
			m_secret = _username == null ? string.Empty : Hash("secret:" + _username.ToLowerInvariant());
			m_portalId = _username ?? string.Empty;
		}

		private static IEnumerator Answer(Action _answer)
		{
			yield return null;
			_answer();
		}

		private static string AccountsPath()
		{
			return Path.Combine(Application.persistentDataPath, "portal_accounts.txt");
		}

		private static Dictionary<string, string> Accounts()
		{
			Dictionary<string, string> accounts = new Dictionary<string, string>();
			if (File.Exists(AccountsPath()))
			{
				foreach (string line in File.ReadAllLines(AccountsPath()))
				{
					string[] fields = line.Split('\t');
					if (fields.Length == 2)
					{
						accounts[fields[0]] = fields[1];
					}
				}
			}
			return accounts;
		}

		private static string Hash(string _text)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(_text))).ToLowerInvariant();
		}
	}
}
