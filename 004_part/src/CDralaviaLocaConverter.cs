/*
 * Converts a localization XML file into one binary .dat file per requested language, in the record
 * layout that CDralaviaLocaBinaryIO reads back. All output files are created first. Each text
 * element is then written to every file in document order, so all files hold the same ids in the
 * same sequence. A text without an id_text child, or without an element for one of the languages,
 * stops the conversion with InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Dralavia.Xml;
using System.IO;

public class CDralaviaLocaConverter
{
    /// <summary>
    /// Path of the input xml file.
    /// </summary>
    private string _XmlFile;

    /// <summary>
    /// Output path for the converted files.
    /// </summary>
    private string _OutputPath;

    /// <summary>
    /// List of all language which will be converted.
    /// </summary>
    private List<string> _Languages;

    /// <summary>
    /// Constructor of the converter.
    /// </summary>
    /// <param name="XmlFile">Path of the input xml file.</param>
    /// <param name="OutputPath">Output path for the converted files.</param>
    /// <param name="Languages">List with all languages which will be converted.</param>
    public CDralaviaLocaConverter(string XmlFile, string OutputPath, List<string> Languages)
    {
        _XmlFile = XmlFile;
        _OutputPath = OutputPath;
        _Languages = Languages;
    }

    public void Convert()
    {
        var _Document = new XmlDocument();
        _Document.Load(_XmlFile);

        var _Writers = new Dictionary<string, BinaryWriter>();
        foreach (var _Language in _Languages)
        {
            // The name is _OutputPath + language + ".dat" with no separator added, so the output
            // path must end with one. FileMode.Create overwrites an existing file, and a language
            // listed twice makes Add throw ArgumentException after its file was already created.
            var _FileStream = new FileStream(_OutputPath + _Language + ".dat", FileMode.Create);
            _Writers.Add(_Language, new BinaryWriter(_FileStream));
        }

        // Matches text elements at any depth below the root, not only its direct children.
        var _Nodes = _Document.DocumentElement.GetElementsByTagName("text");
        foreach (XmlNode _Node in _Nodes)
        {
            int _ID = 0;
            bool _HasID = false;

            foreach (XmlNode _ChildNode in _Node.ChildNodes)
            {
                // Only the first id_text child counts, since break ends the search.
                // Convert.ToInt32 throws FormatException if its content is not a number.
                if (_ChildNode.NodeType == XmlNodeType.Element && _ChildNode.Name == "id_text")
                {
                    _ID = System.Convert.ToInt32(_ChildNode.InnerText);
                    _HasID = true;
                    break;
                }
            }

            if (!_HasID)
            {
                throw new InvalidOperationException("Invalid format. Expected ID tag");
            }

            CDralaviaDebug.Log("Converting text with id " + _ID + " to binary format");

            foreach (var _Kvp in _Writers)
            {
                string _CurrLanguage = _Kvp.Key;
                BinaryWriter _CurrWriter = _Kvp.Value;

                string _LanguageText = string.Empty;
                bool _WasFound = false;

                foreach (XmlNode _ChildNode in _Node.ChildNodes)
                {
                    // There is no break, so if a language element appears twice the last one wins.
                    // An empty element yields an empty string and still counts as found.
                    if (_ChildNode.NodeType == XmlNodeType.Element && _ChildNode.Name == _CurrLanguage)
                    {
                        _LanguageText = _ChildNode.InnerText;
                        _WasFound = true;
                    }
                }

                if (!_WasFound)
                {
                    throw new InvalidOperationException("Translation for language " + _CurrLanguage + " for ID " + _ID + " not found.");
                }

                // Writes the three fields CDralaviaLocaBinaryIO reads per record: Int32 id,
                // length-prefixed string and a zero byte.
                _CurrWriter.Write(_ID);
                _CurrWriter.Write(_LanguageText);
                _CurrWriter.Write((byte)0);
            }
        }

        foreach (var _Writer in _Writers.Values)
        {
            // Closing the writer flushes it and closes its file stream, completing the file.
            _Writer.Close();
        }
    }
}
