/*
 * Keeps login state in memory and mirrors it to PlayerPrefs: last login result, storing
 * permission, device id and portal credentials. When added as a manager it sets the static
 * instance and loads all of these from PlayerPrefs; when removed it clears the instance. The
 * lastLogin, storingLoginDataAllowed and deviceId setters write straight through to PlayerPrefs.
 * The credentials only change in memory until StoreLoginDataIfAllowed serializes them to JSON,
 * encrypts the string and saves it under one key. Retrieval reverses that path.
 */
using System;

/**
 * Manager for Login Data. Wraps (de)serialization through PlayerPrefs
 */

public class CLoginDataManager : CDralaviaManagerBase
{
	/// <summary>
	/// FAILED is -1 and NONE is 0, so ANON is 1 and SUCCESS is 2; these ints are what lastLogin
	/// writes and RetrieveFromDevice casts back.
	/// </summary>
	public enum ELastLogin {FAILED = -1, NONE = 0, ANON, SUCCESS }

	/// <summary>
	/// While this is true, storingLoginDataAllowed reads and stores true whatever the field or the
	/// assigned value holds.
	/// </summary>
	public const bool ALWAYS_STORE_LOGIN_DATA = true;
	
	// Implement a singleton
	private static CLoginDataManager s_Instance;
	
	public static string PLAYERPREFS_KEY_LAST_LOGIN		= "last";
	public static string PLAYERPREFS_KEY_STORING_ALLOWED= "store";
	public static string PLAYERPREFS_KEY_UDID			= "udid";
	public static string PLAYERPREFS_KEY_LOGINDATA		= "login";

	
	private bool m_bStoringDataAllowed					= false;
	private ELastLogin m_lastLogin						= ELastLogin.NONE;
	
	private string m_deviceId							= string.Empty;
	
	private HarborMaster.CLoginData m_loginData 		= new HarborMaster.CLoginData();

	
	public static CLoginDataManager Instance { get { return s_Instance; } }
	
	
	protected override void OnAddManager ()
	{
		base.OnAddManager ();
		
		s_Instance = this;

		// Loading happens only here, so reads made before the manager is added see the field
		// initialisers.
		RetrieveFromDevice();
	}
	
	protected override void OnRemoveManager ()
	{
		base.OnRemoveManager ();
		
		s_Instance = null;
	}

	public bool HasDeviceId()
	{
		return !string.IsNullOrEmpty(m_deviceId);
	}

	public string GetOrCreateDeviceId()
	{
		if(HasDeviceId()==false)
		{
			// Assigning through the deviceId setter persists the new identifier under the udid key
			// at once; if it comes back empty, the next call asks again.
			deviceId = HarborMaster.CExternalInterfaceManager.Instance.GetUniqueDeviceIdentifier();
		}
		
		return deviceId;
	}

	public bool HasUsernameAndPassword()
	{
		return !string.IsNullOrEmpty(m_loginData.portalUsername) && !string.IsNullOrEmpty(m_loginData.portalPassword);
	}

	public bool HasAnyLoginData()
	{
		return HasUsernameAndPassword() || HasDeviceId();
	}

#region get/set values
	/** How did we log in last */	
	public ELastLogin lastLogin
	{
		get { return m_lastLogin; }
		set 
		{ 
			m_lastLogin = value;
			// Convert.ToInt32 stores the enum's underlying value, so SUCCESS is saved as 2.
			UnityEngine.PlayerPrefs.SetInt (PLAYERPREFS_KEY_LAST_LOGIN, Convert.ToInt32(m_lastLogin));
		}
	}
	
	
	/** Are we allowed to store LoginData on the device */
	public bool storingLoginDataAllowed
	{
		get{ return ALWAYS_STORE_LOGIN_DATA ? true : m_bStoringDataAllowed;}
		set 
		{ 
			m_bStoringDataAllowed = ALWAYS_STORE_LOGIN_DATA ? true : value;
			UnityEngine.PlayerPrefs.SetInt (PLAYERPREFS_KEY_STORING_ALLOWED, Convert.ToInt32(m_bStoringDataAllowed));

			// Turning storing off also removes the saved encrypted credentials.
			if(false == m_bStoringDataAllowed)
			{
				DeleteLoginDataFromDevice();
			}
		}
	}

	/** DeviceId */
	public string deviceId
	{
		get { return m_deviceId; }
		set 
		{ 
			m_deviceId = value;
			UnityEngine.PlayerPrefs.SetString (PLAYERPREFS_KEY_UDID, m_deviceId);
		}
	}

	/// <summary>
	/// The credential setters touch only memory; call StoreLoginDataIfAllowed to persist changes.
	/// </summary>
	public string portalPassword
	{
		get{return m_loginData.portalPassword;}
		set{m_loginData.portalPassword = value;}
	}
	
	public string portalUsername
	{
		get{return m_loginData.portalUsername;}
		set{m_loginData.portalUsername = value;}
	}

	public string portalEmail
	{
		get{return m_loginData.portalEmail;}
		set{m_loginData.portalEmail = value;}
	}
#endregion

	/// <summary>
	/// Username and email are kept, so a later load restores them without a password.
	/// </summary>
	public void ClearAndStorePassword()
	{
		m_loginData.portalPassword = string.Empty;

		StoreLoginDataIfAllowed();
	}

	public void ClearAndStoreLoginData()
	{
		m_loginData.portalPassword = string.Empty;
		m_loginData.portalUsername = string.Empty;
		m_loginData.portalEmail = string.Empty;

		StoreLoginDataIfAllowed();
	}

	
	//! Remove LoginData 
    void DeleteLoginDataFromDevice ()
	{ 
		UnityEngine.PlayerPrefs.DeleteKey (PLAYERPREFS_KEY_LOGINDATA);
	}


	//! Save LoginData, if storing LoginData is allowed
	public void StoreLoginDataIfAllowed ()
	{ 
		// Each call overwrites the whole stored record, so it includes every in-memory credential,
		// changed or not.
		if(storingLoginDataAllowed)
		{
			try
			{
				SimpleJSON.JSONNode jsonNode = m_loginData.Serialize();
				
				string jsonAsString = jsonNode.ToString();
				
				string encrypted = CEncryptionUtils.EncryptString(jsonAsString);
				UnityEngine.PlayerPrefs.SetString (PLAYERPREFS_KEY_LOGINDATA, encrypted);
				
				CDralaviaDebug.Log(("StoreData: Crypt: " + encrypted));
			}
			catch(System.Exception exception)
			{
				// Only the field is cleared; the getter still answers from the constant and the
				// stored PlayerPrefs flag is unchanged.
				m_bStoringDataAllowed = false;
				
				CDralaviaDebug.LogError("Could not store LoginData to PlayerPrefs: " + exception.ToString());	
			}
		}
	}

	
	//! Load LoginData 
    void RetrieveFromDevice ()
	{ 
		// Each key is read only when present, so a missing key leaves that field at its current
		// value.
		if (UnityEngine.PlayerPrefs.HasKey (PLAYERPREFS_KEY_STORING_ALLOWED))
		{
			try
			{
				m_bStoringDataAllowed = Convert.ToBoolean(UnityEngine.PlayerPrefs.GetInt (PLAYERPREFS_KEY_STORING_ALLOWED));
			}
			catch(Exception exception)
			{
				m_bStoringDataAllowed = false;
				
				CDralaviaDebug.LogError("Could not load PLAYERPREFS_KEY_STORING_ALLOWED as boolean from PlayerPrefs: " + exception.ToString());	
			}
		}
		
		if (UnityEngine.PlayerPrefs.HasKey (PLAYERPREFS_KEY_LAST_LOGIN))
		{
			try
			{
				// Any stored int is cast without a range check, so an unknown number becomes an
				// unnamed ELastLogin value.
				m_lastLogin = (ELastLogin)Convert.ToInt32(UnityEngine.PlayerPrefs.GetInt (PLAYERPREFS_KEY_LAST_LOGIN));
			}
			catch(Exception exception)
			{
				m_lastLogin = ELastLogin.NONE;
				
				CDralaviaDebug.LogError("Could not load PLAYERPREFS_KEY_LAST_LOGIN as boolean from PlayerPrefs: " + exception.ToString());	
			}
		}

		if (UnityEngine.PlayerPrefs.HasKey (PLAYERPREFS_KEY_UDID))
		{
			try
			{
				// The field is assigned directly rather than through the setter, so loading does
				// not write the value back.
				m_deviceId = UnityEngine.PlayerPrefs.GetString (PLAYERPREFS_KEY_UDID);
			}
			catch(Exception exception)
			{
				CDralaviaDebug.LogError("Could not load PLAYERPREFS_KEY_UDID from PlayerPrefs: " + exception.ToString());	
			}
		}


		if (UnityEngine.PlayerPrefs.HasKey (PLAYERPREFS_KEY_LOGINDATA))
		{
			string encrypted = UnityEngine.PlayerPrefs.GetString (PLAYERPREFS_KEY_LOGINDATA);
			
			// An empty stored string skips decryption, leaving the credentials at their defaults.
			if(string.IsNullOrEmpty(encrypted) == false)
			{
				try
				{
					string serializedLaterPlayerBundle = CEncryptionUtils.DecryptString(encrypted);
					
					SimpleJSON.JSONNode jsonNode = SimpleJSON.JSON.Parse(serializedLaterPlayerBundle);

					m_loginData.DeSerialize(jsonNode);
					
					CDralaviaDebug.Log(("RetrieveData: Crypt: " + encrypted));
				}
				catch(Exception exception)
				{
					CDralaviaDebug.LogError("Could not load PLAYERPREFS_KEY_LOGINDATA from PlayerPrefs: " + exception.ToString());	
				}
			}
		}
	}
}
