/*
 * Singleton manager exposing the current user's name, ids, payment items and anonymity, all read
 * from one CUserInfo that DeSerialize fills. The avatar texture is fetched over HTTP on the first
 * request and cached for later callers.
 */
using System;
using Dralavia.Http;
using UnityEngine;
using HarborMaster;

/// <summary>
/// Manager class for user info; handles user picture, etc.
/// </summary>
public class CUserInfoManager : CDralaviaManagerBase
{
    private static CUserInfoManager s_Instance;
    public static CUserInfoManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    protected override void OnAddManager()
    {
        base.OnAddManager();
        // Instance stays null until the manager is added and is reset to null on removal.
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        s_Instance = null;
    }

    public string userName => m_userInfo.Name;
    public string userId => m_userInfo.UserId;
    public string portalId => m_userInfo.PortalId;

    public CPaymentItemsInfo PaymentItems => m_userInfo.PaymentItems;
    public bool IsAnonymous => m_userInfo.IsAnonymous;

    public void GetAvatarImageAsync(Action<Texture> _callback)
    {
        // A cached texture answers synchronously. Each call made before a texture is cached adds
        // its own HTTP request, carrying the callback as the request's user data.
        if(m_PictureTexture != null)
        {
            _callback?.Invoke(m_PictureTexture);
        }
        else
        {
            CHttpRequestManager2.Instance.AddRequest(m_userInfo.ImageUrl, OnReceivedAvatarImage, (object)_callback);
        }
    }

    private void OnReceivedAvatarImage(CHttpRequest2 _Request)
    {
        if(_Request != null && !_Request.HasErrors())
        {
            // Create texture out of data
            try
            {
                m_PictureTexture = _Request.m_WWW.texture;
            }
            catch(Exception ex)
            {
                CDralaviaDebug.LogError("Error creating player avatar picture texture: " + ex);
            }
        }
        else
        {
            CDralaviaDebug.LogWarning("Error retrieving player avatar picture texture! " + ((_Request != null) ? "Request Error: " + _Request.GetError() : "Request is null"));
        }

        // The callback gets the cached texture, which is still null when this request failed and
        // none before it succeeded.
        var callback = _Request.m_UserData as Action<Texture>;
        callback?.Invoke(m_PictureTexture);
    }

    public void DeSerialize(CSerializedUserInfo _serialData)
    {
        m_userInfo.DeSerialize(_serialData);
    }

    private Texture m_PictureTexture = null;

    private CUserInfo m_userInfo = new CUserInfo();

}
