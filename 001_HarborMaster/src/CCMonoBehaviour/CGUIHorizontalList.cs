using UnityEngine;

namespace CCMonoBehaviour
{
    /// <summary>
    /// While enabled, lays the active children of its RectTransform out side by side, centred
    /// around the middle of the rect (used for lists short enough to show without scrolling).
    /// </summary>
    public class CGUIHorizontalList : MonoBehaviour
    {
        public float m_Spacing = 0.0f;

        void LateUpdate()
        {
            float totalWidth = 0.0f;
            int count = 0;
            foreach (Transform child in transform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && child.gameObject.activeSelf)
                {
                    totalWidth += rect.rect.width;
                    count++;
                }
            }
            if (count == 0)
            {
                return;
            }
            totalWidth += m_Spacing * (count - 1);

            RectTransform own = transform as RectTransform;
            float center = own != null ? own.rect.center.x : 0.0f;
            float x = center - totalWidth * 0.5f;
            foreach (Transform child in transform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && child.gameObject.activeSelf)
                {
                    // Each child is placed at its pivot, measured from its left edge.
                    float width = rect.rect.width;
                    rect.localPosition = new Vector3(x + width * rect.pivot.x, rect.localPosition.y, rect.localPosition.z);
                    x += width + m_Spacing;
                }
            }
        }
    }
}
