using System;
using System.IO;
using System.Text;

using SimpleJSON;
using UnityEngine;

/// <summary>
/// Serializeable Manager Base class
/// </summary>
public class CSerializableManagerBase : CDralaviaManagerBase {

    /// <summary>
    /// Boolean switch for updates
    /// </summary>
    public bool UpdatingEnabled { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    public CSerializableManagerBase()
    {
    }

    /// <summary>
    /// Get the default settings path
    /// </summary>
    /// <returns>Path as string</returns>
    public string GetDefaultValuePath()
    {
        return GetDefaultValuePath(0);
    }

    /// <summary>
    /// Get the default settings path
    /// </summary>
    /// <param name="_Id">Requested settings Id</param>
    /// <returns>Path as string</returns>
    public string GetDefaultValuePath(int _Id)
    {
        // Each subclass gets its own file, named from its runtime type name; for example, an id of
        // 2 gives "<TypeName>_default_2.bytes".
        return "Assets/Data/Resources/Data/" + this.GetType().Name + "_default_" + _Id + ".bytes";
    }

    /// <summary>
    /// Stores the default data to a default file
    /// </summary>
    /// <param name="_Id"> New default data Id</param>
    public void StoreDefaultData(int _Id)
    {
        string targetDirectory = GetDefaultValuePath(_Id);
        // Strips the file name, leaving the folder that is created when missing.
        targetDirectory = targetDirectory.Remove(targetDirectory.LastIndexOf("/"));
        if (!Directory.Exists(targetDirectory))
        {
            Directory.CreateDirectory(targetDirectory);
        }

        // FileMode.Create truncates any existing default file.
        Stream file = new FileStream(GetDefaultValuePath(_Id), FileMode.Create, FileAccess.ReadWrite);
        try
        {
            OnSerialize(file);
        }
        catch (Exception e)
        {
            CDralaviaDebug.LogError("Serialize default data failed: " + e.ToString());
        }
        finally
        {
            // Flushing and closing happen in finally, so the file handle is released even when
            // serialization fails.
            file.Flush();
            file.Close();
        }
    }

    /// <summary>
    /// Acess to the default data resolve by Idx
    /// </summary>
    /// <param name="_Idx">Idx of default data</param>
    /// <returns>Deserialized object</returns>
    public Stream GetDefaultData(int _Idx)
    {
        /// <summary>
        /// try to resolve data
        /// </summary>
        try
        {
            // Only FileNotFoundException is caught here; other load errors propagate to the
            // caller.
            TextAsset contentTextAsset = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.RESOURCES,
                GetDefaultValuePath(_Idx), typeof(TextAsset));
            Stream contentStream = new MemoryStream(contentTextAsset.bytes);
            return contentStream;
        }
        catch (FileNotFoundException)
        {
            CDralaviaDebug.LogWarning(this.GetType().Name + ": no default data found!");
        }
        return null;
    }

    /// <summary>
    /// Returns JSON Object of data 
    /// </summary>
    /// <param name="_Idx">Idx of data</param>
    /// <returns>JSON object</returns>
    public JSONNode GetDefaultDataAsJSON(int _Idx)
    {
        Stream stream = GetDefaultData(_Idx);
        if (stream != null)
        {
            var defaultMapReader = new StreamReader(stream, Encoding.UTF8);
            JSONNode json = JSON.Parse(defaultMapReader.ReadToEnd());
            // A default file that exists but does not parse is treated as a configuration error,
            // not as missing data.
            if (json == null)
            {
                throw new GameConfigException(this.GetType().Name + ": default data is no valid json!");
            }
            return json;
        }
        return null;
    }

    /// <summary>
    /// Reads JSON Object of data into container 
    /// </summary>
    /// <param name="_Idx">Idx of data</param>
    /// <returns></returns>
    public CSerializedEntityListContainer GetDefaultDataContainer(int _Idx)
    {
        // Always returns a container, which is empty when no default data exists.
        var container = new CSerializedEntityListContainer();
        JSONNode data = GetDefaultDataAsJSON(_Idx);
        if (data != null)
        {
            container.FromJSON(data);
        }
        return container;
    }
    

    /// <summary>
    /// Loads the default data
    /// </summary>
    /// <param name="_Idx">Idx of data</param>
    public void LoadDefaultData(int _Idx)
    {
        Stream stream = GetDefaultData(_Idx);
        if(stream!=null)
            OnDeSerialize(stream);      
    }

    /// <summary>
    /// Event for Stream based Deserialization, reads from stream and calls data deserialization
    /// </summary>
    /// <param name="_Stream">Deserialization Stream</param>
    public void OnDeSerialize(Stream _Stream)
    {
        // The reader is not disposed here, so the caller's stream stays open.
        var defaultMapReader = new StreamReader(_Stream, Encoding.UTF8);
        JSONNode json = JSON.Parse(defaultMapReader.ReadToEnd());
        CSerializedEntityListContainer data = new CSerializedEntityListContainer(json);
        OnDeSerialize(data);
    }

    /// <summary>
    /// Event for Stream based Serialization, takes serialized data and stores it to stream
    /// </summary>
    /// <param name="_Stream">Serialization stream</param>
    public void OnSerialize(Stream _Stream)
    {
        CSerializedEntityListContainer container = Serialize();
        JSONNode data = container.ToJSON();

        var writer = new StreamWriter(_Stream, Encoding.UTF8);
        writer.Write(data.ToString());
        // The writer is flushed but not closed, so the caller keeps ownership of the stream.
        writer.Flush();
    }

    /// <summary>
    /// Serializes all data into container
    /// </summary>
    /// <returns>Container with serialized data</returns>
    public virtual CSerializedEntityListContainer Serialize()
    {
        // The base implementation serializes nothing; subclasses supply the data.
        return new CSerializedEntityListContainer();
    }

    /// <summary>
    /// Deserializes a container into the manager
    /// </summary>
    /// <param name="_container">Container with serialized data.</param>
    public virtual void OnDeSerialize(CSerializedEntityListContainer _container)
    {
    }
}
