/*
 * Serves and edits localized texts kept in XML. The constructor loads the main document named by
 * XmlPath, reads the language list from the root's "languages" attribute, and loads the extra
 * documents registered beforehand through AddAdditionalXmlPath. Init parses texts lazily on the
 * first Get, GetAll, Dump, Create or Edit call into one id-to-array map, where each array slot
 * matches a language's index in Languages; extra documents are merged into the same map. Language
 * and DefaultLanguage are stored as indexes into that list. Create and Edit change both the
 * document and the map, re-sort the root's children and save to XmlPath.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;

/// <summary>
/// The Xml implemenation of the IDralaviaLocaIOManager interface.
/// </summary>
public class CDralaviaLocaXmlIO : CSingleton<CDralaviaLocaXmlIO>, IDralaviaLocaIOManager
{
    /// <summary>
    /// Path to the localisation XML file.
    /// </summary>
    private static string _XmlPath = "Assets/Data/Resources/Data/texts.xml";

    /// <summary>
    /// Relative path to the localisation XML file.
    /// </summary>
    public static string XmlPath
    {
        get { return _XmlPath; }
        set { _XmlPath = value; }
    }

    /// <summary>
    /// Static and read only by the constructor, so paths must be added before the first instance is
    /// created to have any effect.
    /// </summary>
    private static List<string> _AdditionalXmlPaths = new List<string>();

    public static void AddAdditionalXmlPath(string aPath)
    {
        _AdditionalXmlPaths.Add(aPath);
    }


    /// <summary>
    /// Index into _Languages. It is 0 until Language is set, and -1 after setting a name that is
    /// not in the list.
    /// </summary>
    private int _LanguageId;
    /// <summary>
    /// -1 means no default language, and Get then skips the fallback step.
    /// </summary>
    private int _DefaultLanguageId = -1;
    private List<string> _Languages;
    private List<XmlDocument> _AdditionalDocuments = new List<XmlDocument>();

    /// <summary>
    /// Returns a list of all supported languages.
    /// </summary>
    public List<string> Languages
    {
        get { return _Languages; }
    }

    /// <summary>
    /// Gets or sets the current language.
    /// </summary>
    public string Language
    {
        get { return Languages[_LanguageId]; }
        // IndexOf needs an exact, case-sensitive match and gives -1 without error for an unknown
        // name. With languages "eng" and "ger", setting "fre" stores -1, after which this getter
        // throws ArgumentOutOfRangeException.
        set { _LanguageId = Languages.IndexOf(value); }
    }

    /// <summary>
    /// Gets or sets the default language which is used when an error occurs.
    /// </summary>
    public string DefaultLanguage
    {
        // Throws ArgumentOutOfRangeException while no default is set, since the index is still -1.
        get { return Languages[_DefaultLanguageId]; }
        set { _DefaultLanguageId = Languages.IndexOf(value); }
    }

    /// <summary>
    /// Main XML document.
    /// </summary>
    private XmlDocument _Document;

    /// <summary>
    /// All loaded Texts.
    /// </summary>
    private Dictionary<int, string[]> _Texts;

    /// <summary>
    /// Constructor of the text xml io system.
    /// </summary>
    public CDralaviaLocaXmlIO()
    {
        _Document = CDralaviaFileLoader.GetInstance().LoadXmlFile(XmlPath);

        _Languages = new List<string>();
        foreach (XmlAttribute _Attri_key_loca in _Document.DocumentElement.Attributes)
        {
            // The value is split on ';', so "eng;ger;fre" gives indexes 0, 1 and 2, which are the
            // slots in every text array. An empty entry, such as one from a trailing ';', is kept
            // as a language name.
            if (_Attri_key_loca.Name == "languages")
            {
                foreach (var _Language in _Attri_key_loca.InnerText.Split(';'))
                {
                    _Languages.Add(_Language);
                }
            }
        }

        // Load additional xml documents
        foreach (string _Path in _AdditionalXmlPaths)
        {
            XmlDocument _AdditionalDoc;

            // If CDralaviaFileLoader throws, the path is read directly with XmlDocument.Load, and
            // an error there leaves the constructor.
            try
            {
                // Android
                _AdditionalDoc = CDralaviaFileLoader.GetInstance().LoadXmlFile(_Path);
            }
            catch (Exception _Exception)
            {
                // Computer
                _AdditionalDoc = new XmlDocument();
                _AdditionalDoc.Load(_Path);
            }
            _AdditionalDocuments.Add(_AdditionalDoc);
        }
    }

    /// <summary>
    /// Reloads essential resources.
    /// </summary>
    private void Init()
    {
        // A new map replaces the old one, which lets ReloadLocaData drop the previous document's
        // texts. The capacity only presizes it.
        this._Texts = new Dictionary<int, string[]>(1000);
        foreach (XmlNode _Node in _Document.GetElementsByTagName("text"))
        {
            int _ID = Int32.MinValue;
            var _Texts = new string[Languages.Count];

            int _ExpectedChildCount = 0;

            // Children named after no language, such as comment, are skipped. A language with no
            // element keeps null in its slot, and if id_text appears twice the last value is used.
            foreach (XmlNode _ChildNode in _Node.ChildNodes)
            {
                if (_ChildNode.Name == "id_text")
                {
                    _ID = Convert.ToInt32(_ChildNode.InnerText);
                    continue;
                }

                int _LangId = _Languages.IndexOf(_ChildNode.Name);
                if (_LangId != -1)
                {
                    string _Text = ReplaceEscapedCharacters(_ChildNode.InnerText);

                    _Texts[_LangId] = _Text;
                    _ExpectedChildCount++;
                }
            }

            // Int32.MinValue marks that no id_text was seen, so a text whose id really is
            // Int32.MinValue is rejected too.
            if (_ID == Int32.MinValue)
            {
                RaiseParseError("Syntax error while parsing the xml file.", _ID, _Texts);
            }

            // A duplicate id makes Add throw ArgumentException, which becomes a parse error
            // listing every translation of the entry.
            try
            {
                this._Texts.Add(_ID, _Texts);
            }
            catch (ArgumentException)
            {
                RaiseParseError("That Loca Id already exists.", _ID, _Texts);
            }
        }

        // Load additional xml documents
        LoadAdditionalDocuments();
    }

    /// <summary>
    /// Parses each extra document the same way into the shared map. An id that already exists in
    /// the main document raises the "already exists" error instead of replacing it.
    /// </summary>
    private void LoadAdditionalDocuments()
    {
        foreach (XmlDocument _Document in _AdditionalDocuments)
        {
            foreach (XmlNode _Node in _Document.GetElementsByTagName("text"))
            {
                int _ID = Int32.MinValue;
                var _Texts = new string[Languages.Count];

                int _ExpectedChildCount = 0;

                foreach (XmlNode _ChildNode in _Node.ChildNodes)
                {
                    if (_ChildNode.Name == "id_text")
                    {
                        _ID = Convert.ToInt32(_ChildNode.InnerText);
                        continue;
                    }

                    int _LangId = _Languages.IndexOf(_ChildNode.Name);
                    if (_LangId != -1)
                    {
                        string _Text = ReplaceEscapedCharacters(_ChildNode.InnerText);

                        _Texts[_LangId] = _Text;
                        _ExpectedChildCount++;
                    }
                }

                if (_ID == Int32.MinValue)
                {
                    RaiseParseError("Syntax error while parsing the xml file.", _ID, _Texts);
                }

                try
                {
                    this._Texts.Add(_ID, _Texts);
                }
                catch (ArgumentException)
                {
                    RaiseParseError("That Loca Id already exists.", _ID, _Texts);
                }
            }
        }
    }

    /// <summary>
    /// Logs the message with one "Key/Value" line per language slot, where null slots print empty,
    /// and always ends by throwing InvalidOperationException.
    /// </summary>
    private void RaiseParseError(string aErrorMessage, int aLocaId, string[] aTranslations)
    {
        string _Details = aErrorMessage + " id: " + aLocaId + "\n";
        _Details += "LocaId: " + aLocaId + " LangCount: " + aTranslations.Length + "\n";

        for (int _Index = 0; _Index < aTranslations.Length; _Index++)
        {
            _Details += "Key: " + Languages[_Index] + "Value: " + aTranslations[_Index] + "\n";
        }

        CDralaviaDebug.LogError("LocaXmlIO Error: " + _Details);
        throw new InvalidOperationException(_Details);
    }

    private string ReplaceEscapedCharacters(string aText)
    {
        // Order matters: "#R" becomes a newline and "#S" a semicolon before "&amp;" is unescaped,
        // so a text like "#R" produced by that unescape is not turned into a newline.
        aText = aText.Replace("#R", "\n");
        aText = aText.Replace("#S", ";");
        aText = aText.Replace("&amp;", "&");
        // "#B" is replaced last with a single control character rather than printable text.
        aText = aText.Replace("#B", "\x17");

        return aText;
    }

    /// <summary>
    /// Reloads the localized data source if it was set.
    /// </summary>
    public void ReloadLocaData(XmlDocument doc)
    {
        // The main document and the language list are replaced, then Init reparses everything,
        // including the extra documents. _LanguageId and _DefaultLanguageId keep their numbers, so
        // they name whatever language now sits at those indexes.
        _Document = doc;

        _Languages = new List<string>();
        foreach (XmlAttribute _Attri_key_loca in _Document.DocumentElement.Attributes)
        {
            if (_Attri_key_loca.Name == "languages")
            {
                foreach (var _Language in _Attri_key_loca.InnerText.Split(';'))
                {
                    _Languages.Add(_Language);
                    CDralaviaDebug.Log(_Language);
                }
            }
        }

        Init();
    }

    /// <summary>
    /// Returns a text depending on the selected language ID which
    /// was set by the developer.
    /// </summary>
    /// <param name="id">The ID which references to a specific text.</param>
    /// <returns>A text depending on the language ID.</returns>
    public string Get(int id)
    {
        if (_Texts == null)
        {
            Init();
        }

        string[] _Text;
        if (_Texts.TryGetValue(id, out _Text))
        {
            // Null or empty counts as missing, so the order is current language, then default,
            // then placeholder. With languages eng and ger, current ger, default eng and texts
            // ["Hello", ""], the result is "Hello". If both are empty it is "###ger(12)", and an
            // unknown id 12 gives "###(12)".
            if (_LanguageId >= 0 && _LanguageId < _Text.Length && !string.IsNullOrEmpty(_Text[_LanguageId]))
            {
                return _Text[_LanguageId];
            }

            if (_DefaultLanguageId != -1 && _DefaultLanguageId < _Text.Length && !string.IsNullOrEmpty(_Text[_DefaultLanguageId]))
            {
                return _Text[_DefaultLanguageId];
            }

            return "###" + (_LanguageId >= 0 ? Language : string.Empty) + "(" + id + ")";
        }

        return "###(" + id + ")";
    }

    public string Get(int id, object[] args)
    {
        string _ToFormat = Get(id);

        string _Result = null;
        try
        {
            // Any exception, such as FormatException or ArgumentNullException for null args, is
            // caught. The unformatted text is then returned with "(FORMAT ERROR)" appended, so
            // callers never see the exception.
            _Result = string.Format(_ToFormat, args);
        }
        catch (Exception _Ex)
        {
            _Result = _ToFormat + "(FORMAT ERROR)";
        }

        return _Result;
    }

    public Dictionary<string, string> GetAll(int id)
    {
        if (this._Texts == null)
            Init();

        var _Translations = new Dictionary<string, string>();

        // Unlike Get, the indexer throws KeyNotFoundException for an unknown id. Slots with no
        // translation come out as null values.
        var _Texts = this._Texts[id];
        for (int _Index = 0; _Index < _Texts.Length; _Index++)
        {
            _Translations.Add(this._Languages[_Index], _Texts[_Index]);
        }

        return _Translations;
    }

    public Dictionary<int, Dictionary<string, string>> Dump()
    {
        var _Dump = new Dictionary<int, Dictionary<string, string>>();
        // Loads the texts first if no text was loaded yet.
        if (this._Texts == null)
            Init();
        // Calls GetAll for each id, so every id gets its own new language dictionary.
        foreach (var _Key in this._Texts.Keys)
        {
            _Dump.Add(_Key, GetAll(_Key));
        }

        return _Dump;
    }

    public int Create(string comment)
    {
        // With an empty text, every language element of the new entry is empty.
        return Create(string.Empty, comment);
    }

    public int Create(string localizedText, string comment)
    {
        return Create(localizedText, comment, GetNextId());
    }

    private int GetNextId()
    {
        if (this._Texts == null)
            Init();

        // Starts at 0, so with no texts or only negative ids the first new id is 1. Ids 3, 7 and
        // 10 give 11.
        int _MaxId = 0;
        foreach (int _IdKey in _Texts.Keys)
        {
            if (_MaxId < _IdKey)
            {
                _MaxId = _IdKey;
            }
        }

        return _MaxId + 1;
    }

    private int GetNextId(int lower, int upper)
    {
        if (this._Texts == null)
            Init();

        // The list collects the ids already used within [lower, upper], and the loop walks up from
        // lower past them. For lower 100, upper 105 and used ids 100, 101 and 103, the result is
        // 102. If every id in the range is used, the result is upper + 1, and if lower > upper,
        // lower is returned.
        List<int> _Free = new List<int>();
        foreach (int _IdKey in _Texts.Keys)
        {
            if (_IdKey >= lower && _IdKey <= upper)
                _Free.Add(_IdKey);
        }

        int _Candidate = lower;
        while (_Free.Contains(_Candidate)) {
            _Candidate++;
        }

        return _Candidate;
    }

    public void Edit(int id, string newText)
    {
        // Uses the current language's name, so an index of -1 throws ArgumentOutOfRangeException.
        Edit(id, Languages[_LanguageId], newText);
    }

    public void Edit(int id, string language, string newText)
    {
        if (this._Texts == null)
            Init();

        // Searches id_text elements of the main document only. Texts from extra documents are
        // never matched, and an id that is not found returns without error.
        XmlNodeList _Nodes = _Document.DocumentElement.GetElementsByTagName("id_text");
        foreach (XmlNode _Node in _Nodes)
        {
            if (Convert.ToInt32(_Node.InnerText) == id)
            {
                foreach (XmlNode _ChildNode in _Node.ParentNode.ChildNodes)
                {
                    if (_ChildNode.Name == language)
                    {
                        _ChildNode.InnerText = newText;
                        // The map slot is updated too. The language must be in Languages, because
                        // an index of -1 would fall outside the array.
                        _Texts[id][Languages.IndexOf(language)] = newText;

                        // The whole document is re-sorted and written back to XmlPath on every
                        // edit.
                        _Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);

                        _Document.Save(_XmlPath);
                        return;
                    }
                }

                // Reached when the first text with this id has no element for the language; later
                // texts with the same id are not searched.
                throw new InvalidOperationException("Syntax error. Language tag not found for lng: " + language);
            }
        }
    }

    public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
    {
        return Create(localizedText, comment, GetNextId(lowerIdLimit, upperIdLimit));
    }

    public int Create(string localizedText, string comment, int id)
    {
        if (this._Texts == null)
            Init();

        // The duplicate check runs before anything is changed, so a rejected id leaves both the
        // document and the map untouched.
        if (this._Texts.ContainsKey(id))
            throw new ArgumentException("That Loca Id already exists. id: " + id);

        // The new element holds id_text first, then one element per language, then the comment.
        XmlNode _NewNode = _Document.CreateElement("text");

        XmlNode _CommentNode = _Document.CreateElement("comment");
        XmlNode _IdNode = _Document.CreateElement("id_text");

        _IdNode.InnerText = id.ToString();
        _CommentNode.InnerText = comment;
        _NewNode.AppendChild(_IdNode);

        foreach (string _Language in Languages)
        {
            XmlNode _NewChildNode = _Document.CreateElement(_Language);
            // Only the current language gets the text, and an index of -1 throws here. Other
            // languages get empty strings, which Get treats as missing just like the null slots
            // Init leaves.
            if (Languages[_LanguageId] == _Language)
            {
                _NewChildNode.InnerText = localizedText;
            }
            else
            {
                _NewChildNode.InnerText = string.Empty;
            }

            _NewNode.AppendChild(_NewChildNode);
        }

        _NewNode.AppendChild(_CommentNode);
        _Document.DocumentElement.AppendChild(_NewNode);

        _Document.DocumentElement.ChildNodes.Sort(XmlElement.SortByFirstChildInnerText);
        _Document.Save(_XmlPath);

        // Mirrors the new XML entry, so the map matches the saved document without reparsing.
        var _Texts = new string[Languages.Count];
        for (int _Index = 0; _Index < Languages.Count; _Index++)
        {
            if (_LanguageId == _Index)
            {
                _Texts[_Index] = localizedText;
            }
            else
            {
                _Texts[_Index] = string.Empty;
            }
        }
        // Runs after the document is saved; a duplicate id was already rejected before any change.
        this._Texts.Add(id, _Texts);

        return id;
    }
}
