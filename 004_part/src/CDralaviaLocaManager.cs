using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This Class is able to read and load xml-files where all texts of the currently
/// loaded scene are stored. To guarantee a clean data access you have to apply the
/// ID constant fitting the language-file which was initialized.
/// </summary>
public class CDralaviaLocaManager
{
    /// <summary>
    /// The possible io systems which can be used.
    /// </summary>
    public enum IOType
    {
        /// <summary>
        /// The binary io system.
        /// </summary>
        BINARY,

        /// <summary>
        /// The xml io system.
        /// </summary>
        XML
    }

    /// <summary>
    /// The LocaManager singelton instance.
    /// </summary>
    private static CDralaviaLocaManager instance;

    /// <summary>
    /// Shared singleton of the chosen IO type; switching IO replaces it but the previous singleton
    /// keeps its own state.
    /// </summary>
    private IDralaviaLocaIOManager _IOManager;

    private bool m_IsLanguageWithoutWhitespace = false;

    /// <summary>
    /// Default constructor of CLocaManager.
    /// </summary>
    public CDralaviaLocaManager()
    {
        CreateIOManager();
    }

    public static CDralaviaLocaManager Instance { get { return GetInstance(); } }

    /// <summary>
    /// Returns an instance of CLocaManager.
    /// </summary>
    /// <returns>Returns an instance of CLocaManager.</returns>
    public static CDralaviaLocaManager GetInstance()
    {
        if (instance == null)
            instance = new CDralaviaLocaManager();

        return instance;
    }

    public bool IsLanguageWithoutWhitespace
    {
        get
        {
            return m_IsLanguageWithoutWhitespace;
        }
    }

    /// <summary>
    /// Language of the DRALAVIA loca data base.
    /// </summary>
    private string _Language = "eng"; //default lang is set to english
    public string Language
    {
        get { return _Language; }
        set
        {
            // Only "jap" is treated as written without spaces; the flag is updated even when the
            // language does not change.
            if (value == "jap")
                m_IsLanguageWithoutWhitespace = true;
            else
                m_IsLanguageWithoutWhitespace = false;

            // Skips reloading when the language is unchanged, which matters for the binary loader
            // because each change rereads a file.
            if (_Language != value)
            {
                _Language = value;
                _IOManager.Language = value;
            }
        }
    }

    private string _DefaultLanguage = "eng";
    public string DefaultLanguage
    {
        get { return _DefaultLanguage; }
        set
        {
            _DefaultLanguage = value;
            // Throws NotSupportedException when the binary IO is active.
            _IOManager.DefaultLanguage = value;
        }
    }

    private IOType _IOType = IOType.XML;

    /// <summary>
    /// Gets or sets the io system which should be used to load localized data from disk.
    /// Will raise a System.NotSupportedException when an ioType is choosen which is not implemented yet.
    /// </summary>
    public IOType IO
    {
        get { return _IOType; }
        set
        {
            _IOType = value;
            // Recreating the manager reapplies the current language, so the binary loader opens
            // its file immediately and may throw if it is missing.
            CreateIOManager();
        }
    }

    /// <summary>
    /// Returns the current io system.
    /// </summary>
    public IDralaviaLocaIOManager IOManager
    {
        get { return _IOManager; }
    }

    /// <summary>
    /// The language is pushed to the new manager right away so it matches _Language; the default
    /// language is not reapplied.
    /// </summary>
    private void CreateIOManager()
    {
        switch (_IOType)
        {
            case IOType.BINARY:
                _IOManager = CDralaviaLocaBinaryIO.GetInstance();
                _IOManager.Language = _Language;
                break;
            case IOType.XML:
                _IOManager = CDralaviaLocaXmlIO.GetInstance();
                _IOManager.Language = _Language;
                break;
            default: throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns the text with the String ID as the referenced ID.
    /// </summary>
    /// <param name="id">The ID referencing to the text which should be fetched.</param>
    /// <returns>Returns the text with that ID.</returns>
    public string Get(int id)
    {
        return _IOManager.Get(id);
    }

    /// <summary>
    /// Returns the text with the String ID as the referenced ID.
    /// This method forwards the 2nd constructor parameter (args)
    /// to String.Format.
    /// </summary>
    /// <param name="ID">The ID referencing to the text which should be fetched.</param>
    /// <param name="args">Object array of arguments which is being used for Format()</param>
    /// <returns>Returns the text with that ID.</returns>
    public string Get(int id, object[] args)
    {
        return _IOManager.Get(id, args);
    }

    /// <summary>
    /// Jusy like CDralaviaLocaManager::Get(int id, object[] args)
    /// but version which uses for only one argument.
    /// </summary>
    public string Get(int id, object arg)
    {
        // Wraps the single argument so it is not taken as the params array itself.
        return Get(id, new[] { arg });
    }

    /// <summary>
    /// Returns all texts linked to that id sorted as:
    /// key = language ID | value = text.
    /// </summary>
    /// <param name="id">Id/key.</param>
    /// <returns>All texts linked to that id sorted as key = language ID | value = text.</returns>
    public Dictionary<string, string> GetAll(int id)
    {
        return _IOManager.GetAll(id);
    }

    /// <summary>
    /// Dumps all available data, sorted like
    /// ID => Languages => Translations
    /// </summary>
    /// <returns>All (Int, Language, Translation)-Triples.</returns>
    public Dictionary<int, Dictionary<string, string>> Dump()
    {
        return _IOManager.Dump();
    }

    /// <summary>
    /// Creates a new loca(String) id and stores a loca entry in the xml.
    /// Returns the new ID.
    /// </summary>
    /// <param name="comment">Comment for the xml.</param>
    /// <returns>the new ID of the created loca entry.</returns>
    public int CreateEmpty(string comment)
    {
        return _IOManager.Create(comment);
    }

    /// <summary>
    /// Equal to CDralaviaLocaManager::Create(string comment) except this function takes a
    /// localizedText parameter which will be added to the previously selected DRALAVIA language
    /// if CDralaviaLocaManager::set_Language(SystemLanguage systemLanguage) wasn't called before.
    /// </summary>
    /// <param name="localizedText">The translated text which should be stored within the xml file.</param>
    /// <param name="comment">Comment for the xml.</param>
    /// <returns>the new ID of the created loca entry.</returns>
    public int Create(string localizedText, string comment)
    {
        return _IOManager.Create(localizedText, comment);
    }

    /// <summary>
    /// Equal to CDralaviaLocaManager::Create(string, string) except this function takes
    /// 2 extra parameters for an upper and a lower id limit for the new loca entry.
    /// The new entry will be between those 2 ids. The other parameters of this function
    /// are described in CDralaviaLocaManager::Create(string, string).
    /// </summary>
    /// <param name="lower">Lower loca id limit.</param>
    /// <param name="upper">Upper loca id limit.</param>
    public int Create(string localizedText, string comment, int lower, int upper)
    {
        return _IOManager.Create(localizedText, comment, lower, upper);
    }

    /// <summary>
    /// Edits an existing loca entry in the xml. The text which should be modified
    /// goes into the current language of the IO System.
    /// </summary>
    /// <param name="id">The id of the existing xml text entry.</param>
    /// <param name="newText">The new text content.</param>
    public void Edit(int id, string newText)
    {
        _IOManager.Edit(id, newText);
    }

    /// <summary>
    /// Edits an existing loca entry in the xml. The text which should be modified
    /// depends on the 'language' parameter which can be found inside the xml files.
    /// </summary>
    /// <param name="id">The id of the existing xml text entry.</param>
    /// <param name="language">The language in which the text should be added.</param>
    /// <param name="newText">The new text content.</param>
    public void Edit(int id, string language, string newText)
    {
        _IOManager.Edit(id, language, newText);
    }

	public static SystemLanguage GetSystemLanguage()
	{
		return Application.systemLanguage;
	}

    /// <summary>
    /// Helper method. Gets the DRALAVIA language string by the given SystemLanguage.
    /// </summary>
    /// <param name="systemLanguage">The SystemLanguage.</param>
    /// <returns>The DRALAVIA language string.</returns>
    public static string GetLanguageDRALAVIA(SystemLanguage systemLanguage)
    {
        // Any language not listed here, including English, maps to "eng".
        switch (systemLanguage)
        {
            case SystemLanguage.French:
                return "fre";
            case SystemLanguage.German:
                return "ger";
            case SystemLanguage.Italian:
                return "ita";
            case SystemLanguage.Spanish:
                return "spa";
            case SystemLanguage.Japanese:
                return "jap";
            case SystemLanguage.Russian:
                return "rus";
            case SystemLanguage.Portuguese:
                return "por";
            case SystemLanguage.Polish:
                return "pol";
            case SystemLanguage.Greek:
                return "gre";
            case SystemLanguage.Dutch:
                return "dut";
            case SystemLanguage.Turkish:
                return "tur";
            default:
                return "eng";
        }
    }

    /// <summary>
    /// Helper method. Will get the current country code for textures.
    /// </summary>
    /// <returns>The current country code (e.g. "gr" or "uk")</returns>
    public static string GetCountryCode()
    {
        string countryCode = string.Empty; 

        if (!CDralaviaAppInfo.IsInEditor())
        {
            try
            {
                AndroidJavaClass _LocaleClass = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject _LocaleObj = _LocaleClass.CallStatic<AndroidJavaObject>("getDefault");
                countryCode = _LocaleObj.Call<string>("getCountry").ToLower();
            }
            catch (Exception _Ex)
            {
                CDralaviaDebug.LogError(_Ex.Message);
            }
        }
        else
        {
            countryCode = "de";
        }

        if (countryCode == string.Empty)
            countryCode = "en";

        // Also lowercases the "en" fallback and the editor value; the Java result is already
        // lowered by ToLower.
        return countryCode.ToLowerInvariant();
    }

    /// <summary>
    /// Helper method. Will set automatically the SystemLanguage.
    /// </summary>
    public static void SetDefaultSystemLanguage()
    {
        SystemLanguage _SystemLanguage = GetSystemLanguage();
        CDralaviaLocaManager.GetInstance().Language = GetLanguageDRALAVIA(_SystemLanguage);
    }
}
