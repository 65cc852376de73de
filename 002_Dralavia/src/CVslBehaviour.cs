/*
 * Holds a TextAsset and a string-keyed set of reference-counted sprites, serving sprite lookups
 * through ISpriteRefStorage. Unity cannot serialize a Dictionary, so the map is flattened into
 * parallel key and value lists before serialization and rebuilt from them afterwards, pairing each
 * key with the value at the same index.
 */
using System.Collections.Generic;

using UnityEngine;

using Object = UnityEngine.Object;

public class CVslBehaviour : MonoBehaviour, ISerializationCallbackReceiver, ISpriteRefStorage
{
    #region Member

    [SerializeField]
    private TextAsset m_XMLPath;

    [SerializeField]
    private List<string> m_SpriteKeys = new List<string>();
    [SerializeField]
    private List<CRefCountedSprite> m_SpriteValues = new List<CRefCountedSprite>(); 
     
    /// <summary>
    /// The live map: runtime calls read and write only this, and the two lists are touched only in
    /// the serialization callbacks.
    /// </summary>
    private Dictionary<string, CRefCountedSprite> m_Sprites = new Dictionary<string, CRefCountedSprite>(16);

    #endregion Member

    #region Property

    public TextAsset XMLAsset
    {
        get { return m_XMLPath; }
        set { m_XMLPath = value; }
    }

    public Dictionary<string, CRefCountedSprite> Sprites
    {
        get { return m_Sprites; }
        set { m_Sprites = value; }
    }
#endregion Property

    #region ISpriteRefStorage implementation

public Sprite GetSprite(string _SpriteId)
    {
        CRefCountedSprite refSprite = null;
        m_Sprites.TryGetValue(_SpriteId, out refSprite);

        if (refSprite != null)
        {
            return refSprite.Sprite;
        }

        return null;
    }

    public void AddSprite(string _SpriteId, Sprite _Sprite)
    {
        CRefCountedSprite refSprite = null;
        // A repeat add raises the existing count and ignores the new sprite, so the first sprite
        // registered under an id is the one kept.
        if (m_Sprites.TryGetValue(_SpriteId, out refSprite))
        {
            refSprite.IncRefCount();
        }
        else
        {
            m_Sprites[_SpriteId] = new CRefCountedSprite(_Sprite);
        }
    }

    public Sprite RemoveSprite(string _SpriteId)
    {
        CRefCountedSprite sprite = null;
        if (m_Sprites.TryGetValue(_SpriteId, out sprite) && sprite != null)
        {
            // The entry is dropped only when DecRefCount returns true; the sprite is returned
            // either way, even if it stays in the map.
            if (sprite.DecRefCount())
            {
                m_Sprites.Remove(_SpriteId);
            }
        }

        if (sprite != null)
        {
            return sprite.Sprite;
        }

        return null;
    }
    #endregion ISpriteRefStorage implementation

    #region ISerializationCallbackReceiver
    public void OnBeforeSerialize()
    {
        m_SpriteKeys.Clear();
        m_SpriteValues.Clear();

        foreach (var pair in m_Sprites)
        {
            m_SpriteKeys.Add(pair.Key);
            m_SpriteValues.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        m_Sprites.Clear();
    
        // A count mismatch throws rather than pairing keys and values that no longer line up by
        // position.
        if (m_SpriteKeys.Count != m_SpriteValues.Count)
        {
            throw new System.Exception(string.Format(
                "there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", m_SpriteKeys.Count, m_SpriteValues.Count));
        }

        for (var i = 0; i < m_SpriteKeys.Count; i++)
        {
            m_Sprites.Add(m_SpriteKeys[i], m_SpriteValues[i]);
        }
    }
    #endregion ISerializationCallbackReceiver
}
