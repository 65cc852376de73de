/*
 * Binds one cloned friend row to a Friend. Init finds the row's name text and picture image and
 * fills them, and OnImage can later replace the picture with a loaded texture.
 */
using UnityEngine;
using UnityEngine.UI;

using HarborMaster;


public class CVisitInfoFriendElement
{
    public Friend m_Friend;

    public RectTransform m_RootElement;
    public Image m_ImgPlayer;
    public Text m_tbName;

    public void Init(GameObject _Element, Friend _Friend)
    {
        m_RootElement = _Element.GetComponent<RectTransform>();
        m_Friend = _Friend;

        m_tbName = CUnityUtils.FindScript<Text>(_Element, "tb_FRIENDSname", true);
        m_ImgPlayer = CUnityUtils.FindScript<Image>(_Element, "icon_FRIENDS", true);

        m_tbName.text = _Friend.Name;

        m_ImgPlayer.sprite = CProfilePicSpriteInfo.GetInstance().GetProfilePicSprite(_Friend.PictureId);
    }

    public void OnImage(Texture _texture)
    {
        if(_texture!=null && m_ImgPlayer != null)
        {
            // The texture must be a Texture2D, or the cast throws. The sprite covers the whole
            // texture, with its pivot at the bottom-left corner.
            m_ImgPlayer.sprite = Sprite.Create((Texture2D)_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0, 0));
            m_ImgPlayer.gameObject.SetActive(true);
        }
    }
}
