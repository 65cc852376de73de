namespace HorseFarm
{
    using UnityEngine;

    /// <summary>
    /// Colour variants of one building part. SetColor picks variant _colorIdx of m_Colors and
    /// tints the part's renderers with it.
    /// </summary>
    public class CVisualStationaryPartColorHelper : MonoBehaviour
    {
        public Color[] m_Colors = new Color[0];

        /// <summary>
        /// An index without a colour keeps the current one.
        /// </summary>
        public void SetColor(int _colorIdx)
        {
            Color color;
            if (!GetColor(_colorIdx, out color))
            {
                return;
            }

            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.material != null)
                {
                    renderer.material.color = color;
                }
            }
        }

        /// <summary>
        /// False (and white) for an index without a colour.
        /// </summary>
        public bool GetColor(int _colorIdx, out Color _color)
        {
            if (_colorIdx >= 0 && _colorIdx < m_Colors.Length)
            {
                _color = m_Colors[_colorIdx];
                return true;
            }
            _color = Color.white;
            return false;
        }
    }
}
