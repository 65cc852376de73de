using UnityEngine;
using UnityEngine.UI;

using HarborMaster;

namespace CCMonoBehaviour
{
    /// <summary>
    /// One entry of the friends list: a friend (confirmed, request sent or request rejected) or,
    /// without a friend, the entry that invites a new one. Added to each instance of the element
    /// templates by the friends list.
    /// </summary>
    public class CGuiFriendElement : MonoBehaviour
    {
        private Friend m_Friend = null;
        private Button m_Button = null;

        public Friend Friend
        {
            get { return m_Friend; }
        }

        public RectTransform RootTransform
        {
            get { return transform as RectTransform; }
        }

        public Button Button
        {
            get { return m_Button; }
        }

        public bool IsInviteElement
        {
            get { return m_Friend == null; }
        }

        /// <summary>
        /// Fills the element from _friend: name, level and picture (the profile picture first, the
        /// avatar once it has loaded). A null friend makes it the invite element.
        /// </summary>
        public void Init(CGuiFriendList _friendList, Friend _friend)
        {
            m_Friend = _friend;
            m_Button = GetComponentInChildren<Button>(true);

            if (m_Friend == null)
            {
                return;
            }

            Text name = CUnityUtils.FindScript<Text>(gameObject, "tb_FRIENDSname");
            if (name != null)
            {
                name.text = m_Friend.Name;
            }
            Text level = CUnityUtils.FindScript<Text>(gameObject, "tb_FRIENDSlevel");
            if (level != null)
            {
                level.text = m_Friend.Level.ToString();
            }
            Image picture = CUnityUtils.FindScript<Image>(gameObject, "icon_FRIENDS");
            if (picture != null)
            {
                picture.sprite = CProfilePicSpriteInfo.GetInstance().GetProfilePicSprite(m_Friend.PictureId);
                m_Friend.GetAvatarImageAsync(OnAvatarImage);
            }
        }

        private void OnAvatarImage(Texture _texture, bool _bSuccess)
        {
            // The element may have been destroyed (list rebuilt) before the picture arrived.
            if (this == null || !_bSuccess || _texture == null)
            {
                return;
            }
            Image picture = CUnityUtils.FindScript<Image>(gameObject, "icon_FRIENDS");
            if (picture != null)
            {
                picture.sprite = Sprite.Create((Texture2D)_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0, 0));
            }
        }

        /// <summary>
        /// Lets the screen route the element's button events to the friends list.
        /// </summary>
        public void SetupCallbackReceivers(CUGuiScreen _screen)
        {
            if (m_Button != null && _screen != null)
            {
                _screen.SetupCallbackReceiver(m_Button);
            }
        }

        /// <summary>
        /// Removes the friend, or withdraws the sent request; the friends list is rebuilt when the
        /// server's new friend list arrives.
        /// </summary>
        public void ProcessRemoveFriend()
        {
            if (m_Friend == null)
            {
                return;
            }
            CFriendManager.Instance.RemoveFriend(m_Friend.Id, OnFriendRemoved);
        }

        private void OnFriendRemoved(CErrorResponse _error)
        {
            if (_error != null && _error.errorCode != 0)
            {
                CDralaviaDebug.LogError("Removing friend " + (m_Friend != null ? m_Friend.Id : "-") + " failed: " + _error.errorText);
            }
        }
    }
}
