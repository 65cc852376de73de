// Dralavia.Xml storage format (what Load reads):
//   Paths: "Assets/..." paths map into Application.dataPath (the game's Assets folder); as in
//   Unity, a path through a "Resources" folder (e.g. "Assets/Resources/Data/Foo.xml",
//   "Assets/Data/Resources/Data/Foo.xml" or the asset path "/Data/Resources/Data/Foo.xml") maps into the one resources folder
//   Application.dataPath + "/Resources/" (here: .../Resources/Data/Foo.xml). Other paths are used
//   as they are.
//   binary = false: the plain XML text file Foo.xml (UTF-8).
//   binary = true: the file Foo.bytes next to it. When XmlDocument.UseBinaryWithHash is set, its
//   first line ('\n'-terminated) is the lowercase hex MD5 of the rest of the file; Load checks it
//   and throws InvalidDataException on a mismatch. Without UseBinaryWithHash the .bytes file is
//   just the data.
//   compressed = true: the data (the rest of the file after any hash line) is GZip-compressed
//   UTF-8 XML text; the hash is taken over the compressed bytes.
//   Load(path) uses the switches LoadAsBinary and LoadAsCompressed; CGameInit sets
//   LoadAsBinary = true, UseBinaryWithHash = true, LoadAsCompressed = false, so the shipped data is
//   Data/*.bytes holding an MD5 line and the plain XML text. Save always writes plain XML text.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Dralavia.Xml
{
    /// <summary>
    /// An XML document: loads (plain, binary with hash, compressed) and saves the Dralavia.Xml tree.
    /// </summary>
    public class XmlDocument : XmlNode
    {
        /// <summary>
        /// Read the ".bytes" form of a file instead of the ".xml" text.
        /// </summary>
        public static bool LoadAsBinary = false;

        /// <summary>
        /// The data is GZip-compressed.
        /// </summary>
        public static bool LoadAsCompressed = false;

        /// <summary>
        /// A ".bytes" file starts with a line holding the MD5 of the rest.
        /// </summary>
        public static bool UseBinaryWithHash = false;

        private Action<XmlDocument> m_OnParsed;

        public XmlDocument() : base(null, XmlNodeType.Document)
        {
            Name = "#document";
        }

        /// <summary>
        /// The callback is called with the document each time it has been parsed.
        /// </summary>
        public XmlDocument(Action<XmlDocument> _OnParsed) : this()
        {
            m_OnParsed = _OnParsed;
        }

        /// <summary>
        /// A document with the given root element.
        /// </summary>
        public XmlDocument(XmlElement _DocumentElement) : this()
        {
            AddChild(_DocumentElement);
        }

        /// <summary>
        /// The root element, or null while nothing is loaded.
        /// </summary>
        public XmlElement DocumentElement
        {
            get
            {
                foreach (XmlNode _Child in ChildNodes)
                {
                    if (_Child.NodeType == XmlNodeType.Element)
                    {
                        return (XmlElement)_Child;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A new element with the given name, not yet in the tree.
        /// </summary>
        public XmlElement CreateElement(string _Name)
        {
            XmlElement _Element = new XmlElement(null);
            _Element.Name = _Name;
            return _Element;
        }

        public XmlNodeList GetElementsByTagName(string _Name)
        {
            XmlNodeList _Result = new XmlNodeList();
            CollectElementsByTagName(_Name, _Result);
            return _Result;
        }

        /// <summary>
        /// Loads with the LoadAsBinary and LoadAsCompressed switches.
        /// </summary>
        public void Load(string _Path)
        {
            Load(_Path, LoadAsBinary, LoadAsCompressed);
        }

        public void Load(string _Path, bool _Binary, bool _Compressed)
        {
            string _FilePath = MapPath(_Path);
            if (_Binary)
            {
                _FilePath = Path.ChangeExtension(_FilePath, ".bytes");
            }

            byte[] _Data = File.ReadAllBytes(_FilePath);

            if (_Binary && UseBinaryWithHash)
            {
                int _LineEnd = Array.IndexOf(_Data, (byte)'\n');
                if (_LineEnd < 0)
                {
                    throw new InvalidDataException("Dralavia.Xml: no hash line in " + _FilePath);
                }
                string _Hash = Encoding.ASCII.GetString(_Data, 0, _LineEnd).Trim();
                byte[] _Rest = new byte[_Data.Length - _LineEnd - 1];
                Array.Copy(_Data, _LineEnd + 1, _Rest, 0, _Rest.Length);
                if (_Hash != Convert.ToHexString(MD5.HashData(_Rest)).ToLowerInvariant())
                {
                    throw new InvalidDataException("Dralavia.Xml: hash mismatch in " + _FilePath);
                }
                _Data = _Rest;
            }

            if (_Compressed)
            {
                using (GZipStream _Zip = new GZipStream(new MemoryStream(_Data), CompressionMode.Decompress))
                using (MemoryStream _Out = new MemoryStream())
                {
                    _Zip.CopyTo(_Out);
                    _Data = _Out.ToArray();
                }
            }

            LoadXml(new UTF8Encoding(false).GetString(_Data));
        }

        /// <summary>
        /// Replaces the content with the parsed XML text.
        /// </summary>
        public void LoadXml(string _Xml)
        {
            ChildNodes.Clear();

            System.Xml.XmlReaderSettings _Settings = new System.Xml.XmlReaderSettings();
            _Settings.IgnoreWhitespace = true;
            _Settings.IgnoreProcessingInstructions = true;
            _Settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;

            using (System.Xml.XmlReader _Reader = System.Xml.XmlReader.Create(new StringReader(_Xml.TrimStart('\uFEFF')), _Settings))
            {
                XmlNode _Current = this;
                while (_Reader.Read())
                {
                    switch (_Reader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element:
                            XmlElement _Element = new XmlElement(null);
                            _Element.Name = _Reader.Name;
                            bool _IsEmpty = _Reader.IsEmptyElement;
                            while (_Reader.MoveToNextAttribute())
                            {
                                XmlAttribute _Attribute = new XmlAttribute(_Element);
                                _Attribute.Name = _Reader.Name;
                                _Attribute.InnerText = _Reader.Value;
                                _Element.AddAttribute(_Attribute);
                            }
                            _Current.AddChild(_Element);
                            if (!_IsEmpty)
                            {
                                _Current = _Element;
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            _Current = _Current.ParentNode;
                            break;
                        case System.Xml.XmlNodeType.Text:
                        case System.Xml.XmlNodeType.CDATA:
                        case System.Xml.XmlNodeType.SignificantWhitespace:
                            // Text outside the root element is not kept.
                            if (_Current != this)
                            {
                                _Current.AddChild(new XmlNode(null, XmlNodeType.Text, _Reader.Value));
                            }
                            break;
                        case System.Xml.XmlNodeType.Comment:
                            if (_Current != this)
                            {
                                _Current.AddChild(new XmlNode(null, XmlNodeType.Comment, _Reader.Value));
                            }
                            break;
                    }
                }
            }

            if (m_OnParsed != null)
            {
                m_OnParsed(this);
            }
        }

        /// <summary>
        /// Writes the document as indented plain XML text (UTF-8).
        /// </summary>
        public void Save(string _Path)
        {
            string _FilePath = MapPath(_Path);
            string _Directory = Path.GetDirectoryName(_FilePath);
            if (!string.IsNullOrEmpty(_Directory))
            {
                Directory.CreateDirectory(_Directory);
            }
            using (FileStream _Stream = new FileStream(_FilePath, FileMode.Create, FileAccess.Write))
            using (System.Xml.XmlWriter _Writer = System.Xml.XmlWriter.Create(_Stream, CreateWriterSettings(false)))
            {
                WriteTo(_Writer);
            }
        }

        /// <summary>
        /// Indented UTF-8; a fragment (no declaration) for ToXmlString, a whole document for Save.
        /// </summary>
        internal static System.Xml.XmlWriterSettings CreateWriterSettings(bool _Fragment)
        {
            System.Xml.XmlWriterSettings _Settings = new System.Xml.XmlWriterSettings();
            _Settings.Indent = true;
            _Settings.IndentChars = "\t";
            _Settings.Encoding = new UTF8Encoding(false);
            _Settings.OmitXmlDeclaration = _Fragment;
            _Settings.ConformanceLevel = _Fragment ? System.Xml.ConformanceLevel.Fragment : System.Xml.ConformanceLevel.Document;
            return _Settings;
        }

        /// <summary>
        /// Maps a path through a Resources folder, or an "Assets/..." path, into Application.dataPath (see the top of this file).
        /// </summary>
        private static string MapPath(string _Path)
        {
            string _UnixPath = _Path.Replace('\\', '/');
            string[] _Parts = _UnixPath.Split('/');
            for (int i = _Parts.Length - 2; i > 0; i--)
            {
                if (_Parts[i].ToLower() == "resources")
                {
                    return Path.Combine(Application.dataPath, "Resources", string.Join("/", _Parts, i + 1, _Parts.Length - i - 1));
                }
            }
            if (!_UnixPath.StartsWith("Assets/"))
            {
                return _Path;
            }
            return Path.Combine(Application.dataPath, _UnixPath.Substring("Assets/".Length));
        }
    }
}
