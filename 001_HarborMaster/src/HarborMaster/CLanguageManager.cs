using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Dralavia;

using UnityEngine;
using SimpleJSON;

namespace HarborMaster
{
    public class CLanguageManager : CDralaviaManagerBase
    {
        public class CLanguageInfo
        {
            public bool             bEnabled;
            public SystemLanguage   systemLangCode;
            public string           twoLetterCode;
            public string           threeLetterCode;

            public CLanguageInfo(SystemLanguage _sysLang, string _twoLetter, string _threeLetter, bool _bEnabled)
            {
                systemLangCode  = _sysLang;
                twoLetterCode   = _twoLetter;
                threeLetterCode = _threeLetter;
                bEnabled        = _bEnabled;
            }

            public override string ToString()
            {
                return systemLangCode + "|" + twoLetterCode + "|" + threeLetterCode;
            }
        }

        private static CLanguageManager   s_Instance;

        private List<CLanguageInfo>       m_languages = 
            new List<CLanguageInfo>()
        {
            new CLanguageInfo(SystemLanguage.English    , "en", "eng", true     ),
            new CLanguageInfo(SystemLanguage.German     , "de", "ger", true     ),
            new CLanguageInfo(SystemLanguage.French     , "fr", "fre", false    ),
            new CLanguageInfo(SystemLanguage.Italian    , "it", "ita", false    ),
            new CLanguageInfo(SystemLanguage.Spanish    , "es", "spa", false    ),
            new CLanguageInfo(SystemLanguage.Russian    , "ru", "rus", false    ),
            new CLanguageInfo(SystemLanguage.Portuguese , "pt", "por", false    ),
            new CLanguageInfo(SystemLanguage.Polish     , "pl", "pol", false    ),
            new CLanguageInfo(SystemLanguage.Czech      , "cz", "cze", false    ),
            new CLanguageInfo(SystemLanguage.Hungarian  , "hu", "hun", false    ),
            new CLanguageInfo(SystemLanguage.Dutch      , "nl", "nld", false    ),
            new CLanguageInfo(SystemLanguage.Romanian   , "ro", "ron", false    ),
            new CLanguageInfo(SystemLanguage.Turkish    , "tr", "tur", false    ),
            new CLanguageInfo(SystemLanguage.SerboCroatian, "hr", "hrv", false  ),
            new CLanguageInfo(SystemLanguage.Swedish    , "se", "swe", false    ),
            new CLanguageInfo(SystemLanguage.Portuguese , "br", "por", false    ),
            new CLanguageInfo(SystemLanguage.Bulgarian  , "bg", "bul", false    ),
            new CLanguageInfo(SystemLanguage.Danish     , "dk", "dan", false    ),
            new CLanguageInfo(SystemLanguage.Greek      , "gr", "ell", false    ),
            new CLanguageInfo(SystemLanguage.Unknown    , "ir", "fas", false    ),
        };

        private SystemLanguage            m_defaultLanguage       = SystemLanguage.English;

        private CLanguageInfo             m_curLanguageInfo       = null;
        private CLanguageInfo             m_defaultLanguageInfo   = null;

        // ========================================

        public static CLanguageManager Instance
        {
            get { return s_Instance; }
        }


        // ============================================================
        #region CDralaviaManagerBase
        protected override void OnAddManager()
        {
            base.OnAddManager();

            s_Instance = this;
        }

        #endregion
        // ============================================================
        #region implementation
        public void Init()
        {
            CDralaviaLocaXmlIO.XmlPath = "Assets/Resources/Data/" + CRGlobals.TEXTS_XML;

            m_defaultLanguageInfo = FindBySystemLanguage(m_defaultLanguage);
            CDralaviaDebug.Assert(m_defaultLanguageInfo != null, "CLanguageInfo for default language " + m_defaultLanguage + " not found!");

            SystemLanguage                  sysLanguage     = GetSystemLanguage();

            SetGameLanguageBySystemLanguage(sysLanguage);
        }

        protected override void OnRemoveManager()
        {
            base.OnRemoveManager();
            s_Instance = null;
        }

        public string twoLetterCode
        {
            get { return m_curLanguageInfo.twoLetterCode;   }
        }

        public string threeLetterCode
        {
            get { return m_curLanguageInfo.threeLetterCode; }
        }

        public string defaultLanguageTwoLetterCode
        {
            get { return m_defaultLanguageInfo.twoLetterCode; }
        }

        public string defaultLanguageThreeLetterCode
        {
            get { return m_defaultLanguageInfo.threeLetterCode; }
        }

        private void SetGameLanguage(CLanguageInfo _language)
        {
            CDralaviaDebug.Log("Setting game language to: " + _language);

            if (_language == null || !_language.bEnabled && CRGlobals.IsConfiguredForRelease())
            {
                CDralaviaDebug.LogWarning("Language unknown or not yet enabled for release. Using default language.");
                // The user's language is unknown or not available, fall back to the default language:
                _language = FindBySystemLanguage(m_defaultLanguage);

                CDralaviaDebug.Assert(_language != null, "Default language not found!");
            }
            m_curLanguageInfo = _language;
            CDralaviaLocaManager.GetInstance().Language          = m_curLanguageInfo.threeLetterCode;
            CDralaviaLocaManager.GetInstance().DefaultLanguage   = "ger";
        }


        public void SetGameLanguageBySystemLanguage(SystemLanguage _language)
        {
            CLanguageInfo               langInfo = FindBySystemLanguage(_language);

            SetGameLanguage(langInfo);
        }

        public void SetGameLanguageByTwoLetterCode(string _twoLetterCode)
        {
            CLanguageInfo               langInfo = FindByTwoLetterCode(_twoLetterCode);

            SetGameLanguage(langInfo);
        }

        public void SetGameLanguageByThreeLetterCode(string _threeLetterCode)
        {
            CLanguageInfo               langInfo = FindByThreeLetterCode(_threeLetterCode);

            SetGameLanguage(langInfo);
        }

        public CLanguageInfo FindBySystemLanguage(SystemLanguage _lang)
        {
            int                         i;

            for (i = 0; i < m_languages.Count; i++)
            {
                CLanguageInfo countryEntry = m_languages[i];

                if (countryEntry.systemLangCode == _lang)
                   return countryEntry;
            }

            return null; // not found!
        }

        public CLanguageInfo FindByTwoLetterCode(string _twoLetterCode)
        {
            int                         i;

            for (i = 0; i < m_languages.Count; i++)
            {
                CLanguageInfo countryEntry = m_languages[i];

                if (countryEntry.twoLetterCode == _twoLetterCode)
                   return countryEntry;
            }

            return null; // not found!
        }

        public CLanguageInfo FindByThreeLetterCode(string _threeLetterCode)
        {
            int                         i;

            for (i = 0; i < m_languages.Count; i++)
            {
                CLanguageInfo countryEntry = m_languages[i];

                if (countryEntry.threeLetterCode == _threeLetterCode)
                   return countryEntry;
            }

            return null; // not found!
        }

        public SystemLanguage GetSystemLanguage()
        {
            SystemLanguage      sysLanguage = SystemLanguage.Unknown; // Should not happen!

#if !UNITY_EDITOR
    #if UNITY_ANDROID

            AndroidJavaClass  	localeClass     = new AndroidJavaClass("java/util/Locale");

            AndroidJavaObject   localeInstance  = localeClass.CallStatic<AndroidJavaObject>("getDefault");
            AndroidJavaObject   localeValue     = localeClass.GetStatic<AndroidJavaObject>("US");

            string              localeStr       = localeInstance.Call<string>("getDisplayLanguage", localeValue);
            try 
            {
                sysLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), localeStr);
			}
			catch (Exception e) 
			{
				CDralaviaDebug.LogError(e.Message);
			}
    #endif
#else

            sysLanguage = SystemLanguage.German;

#endif
            return sysLanguage;
        }


        #endregion
        // ============================================================

    }
}
