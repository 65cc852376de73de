/*
 * Serves localized texts for one language at a time from a binary file, loading every record into
 * an id-to-text dictionary whenever Language is set. Path must be assigned before Language,
 * because the file name is built as Path + "/" + language + ".dat". Only lookup by id works. The
 * editing, dump and default-language members all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Binary loader that holds only the active language. Each record in
/// "&lt;Path&gt;/&lt;Language&gt;.dat" is an Int32 id, a length-prefixed string and one trailing
/// byte, as written by CDralaviaLocaConverter.
/// </summary>
public class CDralaviaLocaBinaryIO : CSingleton<CDralaviaLocaBinaryIO>, IDralaviaLocaIOManager
{
    /// <summary>
    /// Static, so one path is shared by every instance. It is read only when Language is set, so
    /// changing it affects only the next load.
    /// </summary>
    private static string _Path;
    public static string Path
    {
        get { return _Path; }
        set { _Path = value; }
    }

    private string _Language;
    public string Language
    {
        get { return _Language; }
        set
        {
            _Language = value;
            // Old texts are dropped before the file is opened. If opening fails, the dictionary
            // stays empty and _Language already names the language that failed.
            _Texts.Clear();

            FileStream _FileStream;
            try
            {
                _FileStream = new FileStream(Path + "/" + _Language + ".dat", FileMode.Open, FileAccess.Read);
            }
            catch (Exception _Exception)
            {
                // Any exception from opening the file, such as a missing file, is rethrown as
                // EDralaviaLanguageNotFound with the original as the inner exception.
                throw new EDralaviaLanguageNotFound("Language " + _Language + " could not be loaded", _Exception);
            }

            BinaryReader _Reader = new BinaryReader(_FileStream);

            // Each record is a 4-byte id, a string with the length prefix that
            // BinaryWriter.Write(string) produces, and a trailing byte that is read and dropped.
            // For example, id 5 with "Hi" takes 4 + 1 + 2 + 1 = 8 bytes, and a truncated last
            // record makes the reader throw EndOfStreamException.
            while (_Reader.BaseStream.Position < _Reader.BaseStream.Length)
            {
                int _ID = _Reader.ReadInt32();
                string _Text = _Reader.ReadString();
                _Reader.ReadByte();
                // Add throws ArgumentException if the file holds the same id twice, leaving only
                // the earlier records loaded.
                _Texts.Add(_ID, _Text);
            }
        }
    }

    public string DefaultLanguage
    {
        get { throw new NotSupportedException("Default language not supported by LocaBinaryIO."); }
        set { throw new NotSupportedException("Default language not supported by LocaBinaryIO."); }
    }

    private Dictionary<int, string> _Texts;
    public CDralaviaLocaBinaryIO()
    {
        _Texts = new Dictionary<int, string>();
    }

    public string Get(int id)
    {
        // The indexer throws KeyNotFoundException for an id that was not loaded, whereas
        // CDralaviaLocaXmlIO.Get returns a "###" placeholder.
        return _Texts[id];
    }

    public string Get(int id, object[] args)
    {
        // string.Format throws FormatException when the text has malformed braces or refers to
        // more arguments than given.
        return string.Format(_Texts[id], args);
    }

    public Dictionary<string, string> GetAll(int id)
    {
        throw new NotSupportedException();
    }

    public Dictionary<int, Dictionary<string, string>> Dump()
    {
        throw new NotSupportedException();
    }

    public int Create(string comment)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment, int lowerIdLimit, int upperIdLimit)
    {
        throw new NotSupportedException();
    }

    public int Create(string localizedText, string comment, int id)
    {
        throw new NotSupportedException();
    }

    public void Edit(int id, string newText)
    {
        throw new NotSupportedException();
    }

    public void Edit(int id, string language, string newText)
    {
        throw new NotSupportedException();
    }
}
