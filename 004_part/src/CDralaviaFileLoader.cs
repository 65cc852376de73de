using UnityEngine;
using System;
using System.IO;
using System.Xml;


public class CDralaviaFileLoader : CSingleton<CDralaviaFileLoader>
{
    public enum LoadMode
    {
        Resources, //Loads the file in the Resourcefolder in Unity
        WWW,
        DEFAULT = Resources, RESOURCES = Resources, eResources = Resources,
    }

    public CDralaviaFileLoader()
    {
    }

    /// <summary>
    /// Loads a file passed by filename into the system and returns it as type T.
    /// Throws a FileNotFoundException if the file could not be loaded from the resources folder.
    /// </summary>
    /// <example>
    /// \code
    /// CDralaviaFileLoader.Instance.LoadFile<GameObject>( CDralaviaFileLoader.LoadMode.Resources, "MyDirectoryInResourcesFolder/MyAsset.prefab", typeof(GameObject));
    /// \endcode
    /// </example>
    /// <param name="_loadMode">Specify file loading method. CDralaviaFileLoader.LoadMode.Resources has to be used if the file is in the resources folder</param>
    /// <param name="_filename">filename or path to the file on the system</param>
    /// <param name="_type">Object type of the file</param>
    /// <returns>class of type T when loaded, null for other load modes</returns>
    public T LoadFile<T>(LoadMode _loadMode, string _filename, System.Type _type) where T : UnityEngine.Object
    {
        // Stays null for every mode except Resources, so WWW returns null without loading
        // anything.
        T returnObj = ((T)((object)null));

        if (_loadMode == LoadMode.Resources)
        {
            // The path is rewritten relative to the Resources folder with its extension removed.
            // For example "Assets/Resources/Ui/Icon.png" becomes "Ui/Icon".
            TrimResourcesPath(ref _filename);

            returnObj = ((T)((object)Resources.Load(_filename, _type)));

            // Resources.Load yields null when nothing is found. That case is turned into an
            // exception rather than returned.
            if (returnObj == null)
            {
                throw new System.IO.FileNotFoundException("CDralaviaFileLoader: Loading file failed: " + _filename + " as type " + _type);
            }
        }

        return returnObj;
    }

    /// <summary>
    /// Starts loading a file asynchronously passed by filename and returns the request.
    /// Returns null if the file could not be loaded.
    /// </summary>
    /// <example>
    /// \code
    /// CDralaviaFileLoader.Instance.LoadFileAsync( CDralaviaFileLoader.LoadMode.Resources, "MyDirectoryInResourcesFolder/MyAsset.prefab", typeof(GameObject));
    /// \endcode
    /// </example>
    /// <param name="_loadMode">Specify file loading method. CDralaviaFileLoader.LoadMode.Resources has to be used if the file is in the resources folder</param>
    /// <param name="_filename">filename or path to the file on the system</param>
    /// <param name="_type">Object type of the file</param>
    /// <returns>the resource request, null on error</returns>
    public ResourceRequest LoadFileAsync(LoadMode _loadMode, string _filename, System.Type _type)
    {
        ResourceRequest returnObj = null;

        if (_loadMode == LoadMode.Resources)
        {
            TrimResourcesPath(ref _filename);

            try
            {
                // The request completes later, so a missing file is not caught here. Only
                // exceptions thrown while starting the load are logged.
                returnObj = Resources.LoadAsync(_filename, _type);
            }
            catch (System.Exception e)
            {
                CDralaviaDebug.LogError(e.ToString(), CDralaviaLogType.IO);
            }
        }

        return returnObj;
    }

    public Dralavia.Xml.XmlDocument LoadXmlFile(string _filePath)
    {
        return LoadXmlFile(_filePath, Dralavia.Xml.XmlDocument.LoadAsBinary, Dralavia.Xml.XmlDocument.LoadAsCompressed);
    }

    public Dralavia.Xml.XmlDocument LoadXmlFile(string _filePath, bool _binary, bool _compressed)
    {
        return LoadXmlFile(_filePath, _binary, _compressed, null);
    }

    public Dralavia.Xml.XmlDocument LoadXmlFile(string _filePath, bool _binary, bool _compressed, Action<Dralavia.Xml.XmlDocument> _OnParsed)
    {
        Dralavia.Xml.XmlDocument doc = new Dralavia.Xml.XmlDocument(_OnParsed);
        doc.Load(_filePath, _binary, _compressed);
        return doc;
    }

    /// <summary>
    /// Returns the absolute path to the ressources folder
    /// </summary>
    /// <example>
    /// \code
    /// string absolutPath = CDralaviaFileLoader.Instance.GetAbsoluteResourcesPath();
    /// \endcode
    /// </example>
    /// <returns>full path to ressources folder</returns>
    public string GetAbsoluteResourcesPath()
    {
        return GetAbsoluteResourcesPath(string.Empty);
    }

    /// <summary>
    /// Returns the absolute path to the ressources folder
    /// </summary>
    /// <example>
    /// \code
    /// string absolutPath = CDralaviaFileLoader.Instance.GetAbsoluteResourcesPath("MyImage.png");
    /// \endcode
    /// </example>
    /// <param name="_filename">filename to append to the return value absoult path</param>
    /// <returns>full path to ressources folder</returns>
    public string GetAbsoluteResourcesPath(string _filename)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android the resources sit inside the package archive, so a jar URL with "!/"
            // addresses the entry inside it.
            return "jar:file://" + Application.dataPath + "!/Assets/Resources/" + _filename;
        }
        else
        {
            return Application.dataPath + "/Resources/" + _filename;
        }
    }

    /// <summary>
    /// Strips the filename and its name from the resources/... to just be filename.xxx
    /// Unity wants the above filename format, while Filemanager uses absolute path-filename.
    /// If no 'resources' is present in the filename, it will return the whole path without the file ending.
    /// </summary>
    /// <param name="_path">Path-filename that needs to be made relative to resources folder</param>
    private void TrimResourcesPath(ref string _path)
    {
        if (_path != null)
        {
            string[] strStrip = _path.Split('/');
            char[] c = new char[] { '/' };
            // This holds the index of the last segment equal to "resources", compared without
            // regard to case. When it stays at -1, every segment is kept.
            int i = -1;

            for (int j = 0; j < strStrip.Length; j++)
            {
                //Remove slashes
                strStrip[j].Trim(c);
                
                if (strStrip[j].ToLower() == "resources")
                {
                    i = j;
                }
            }

            string returnString = string.Empty;

            for (int j = 0; j < strStrip.Length; j++)
            {
                if (j > i)
                {
                    if (j < strStrip.Length - 1)
                    {
                        returnString += strStrip[j] + "/";
                    }
                    else //Last part is the filename
                    {
                        // Only the text after the last dot is dropped. For example "a.b.png" gives
                        // "a.b", and a name without a dot is kept whole.
                        string[] noFileEnding = strStrip[j].Split('.');

                        if (noFileEnding != null)
                        {
                            returnString += noFileEnding[0];

                            for (int k = 1; k < noFileEnding.Length - 1; k++)
                            {
                                returnString += "." + noFileEnding[k];
                            }
                        }
                    }
                }
            }

            // If "resources" is the last segment, the result is empty.
            _path = returnString;
        }
    }

    /// <summary>
    /// if there is a header, remove it. it will cause
    /// problems
    /// </summary>
    /// <param name="_xmlString">xml text that may start with a header</param>
    /// <returns>the text starting at the first '&lt;'</returns>
    public static string TrimXMLText(string _xmlString)
    {
        string returnString = string.Empty;

        if (_xmlString != null)
        {
            int subStrStart = 0;

            System.Text.UTF8Encoding utf8 = new System.Text.UTF8Encoding();

            // The search runs on UTF-8 bytes, so subStrStart is a byte offset. Cutting at that
            // offset keeps multibyte characters intact, because '<' is a single byte.
            byte[] fileText = utf8.GetBytes(_xmlString);

            //Search for the '<'
            for (int i = 0; i < fileText.Length; i++)
            {
                //Found '<'
                if (fileText[i] == (byte)'<')
                {
                    subStrStart = i;
                    break;
                }
            }

            // If '<' is at the start or absent, the input is returned unchanged. An input with no
            // '<' is therefore not emptied.
            if (subStrStart > 0)
            {
                //Cut byte-array
                byte[] newText = new byte[fileText.Length - subStrStart];

                for (int j = 0; j < newText.Length; j++)
                {
                    newText[j] = fileText[j + subStrStart];
                }

                returnString = utf8.GetString(newText);
            }
            else
            {
                returnString = _xmlString;
            }
        }

        return returnString;
    }
}
