using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite sheet component: holds sprites and hands them out by name.
/// A sheet that holds no sprites at all is a sheet whose art is not loaded (a placeholder prefab);
/// it answers every name with a blank sprite of that name, made once and kept, as missing art
/// does elsewhere. A sheet with sprites answers null for a name it does not hold.
/// </summary>
public class CSpriteRefStorage : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> m_Sprites = new List<Sprite>();

    private Dictionary<string, Sprite> m_SpritesByName = null;

    public Sprite GetSprite(string _name)
    {
        if (_name == null)
        {
            return null;
        }

        if (m_SpritesByName == null)
        {
            m_SpritesByName = new Dictionary<string, Sprite>();
            foreach (Sprite sprite in m_Sprites)
            {
                if (sprite != null && !m_SpritesByName.ContainsKey(sprite.name))
                {
                    m_SpritesByName.Add(sprite.name, sprite);
                }
            }
        }

        Sprite found = null;
        if (!m_SpritesByName.TryGetValue(_name, out found) && m_Sprites.Count == 0)
        {
            Texture2D blank = new Texture2D(1, 1);
            found = Sprite.Create(blank, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            found.name = _name;
            m_SpritesByName.Add(_name, found);
        }
        return found;
    }
}
