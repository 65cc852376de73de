/*
 * Keeps a picture as a texture, a sprite or a URL to download it from. GetPictureAsync queues the
 * caller's callback and answers at once when a texture is present. Otherwise it starts at most one
 * HTTP request at a time, tracked by m_HttpRequestUid, and OnPictureAsync stores the downloaded
 * texture and drains the queue. The texture and sprite setters keep each other consistent, and
 * GetOrCreateSprite builds the sprite from the texture when first asked.
 */
using Dralavia.Http;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CAsyncTextureHolder
{
	protected Texture m_PictureTexture;

	protected Sprite m_PictureSprite;

	protected string m_PictureUrl = string.Empty;

	private List<Action<Texture, bool>> m_Callbacks = new List<Action<Texture, bool>>();

	/// <summary>
	/// -1 means no download is in flight; any other value stops a second request from starting.
	/// </summary>
	private long m_HttpRequestUid = -1L;

	public bool IsEmpty
	{
		get
		{
			return string.IsNullOrEmpty(this.m_PictureUrl) && this.m_PictureTexture == null;
		}
	}

	public Texture PictureTexture
	{
		get
		{
			return this.m_PictureTexture;
		}
		set
		{
			// Clearing the sprite makes GetOrCreateSprite rebuild it from the new texture.
			this.m_PictureTexture = value;
			this.m_PictureSprite = null;
		}
	}

	public Sprite PictureSprite
	{
		get
		{
			return this.m_PictureSprite;
		}
		set
		{
			this.m_PictureSprite = value;
			if (value != null)
			{
				this.m_PictureTexture = this.m_PictureSprite.texture;
			}
			else
			{
				this.m_PictureTexture = null;
			}
		}
	}

	public Sprite GetOrCreateSprite()
	{
		if (this.m_PictureTexture == null)
		{
			return null;
		}
		if (this.m_PictureSprite == null)
		{
			CDralaviaDebug.Assert(this.m_PictureTexture != null);
			// The sprite covers the whole texture, e.g. 0,0,256,128 for a 256x128 image, with its
			// pivot at the bottom-left corner; the texture must be a Texture2D.
			this.m_PictureSprite = Sprite.Create((Texture2D)this.m_PictureTexture, new Rect(0f, 0f, (float)this.m_PictureTexture.width, (float)this.m_PictureTexture.height), new Vector2(0f, 0f));
		}
		return this.m_PictureSprite;
	}

	public string PictureUrl
	{
		get
		{
			return this.m_PictureUrl;
		}
		set
		{
			this.m_PictureUrl = value;
		}
	}

	public void GetPictureAsync(Action<Texture, bool> _callback)
	{
		if (_callback != null)
		{
			this.m_Callbacks.Add(_callback);
		}
		if (this.PictureTexture != null)
		{
			this.TriggerCallbacks(this.PictureTexture, true);
		}
		else if (!string.IsNullOrEmpty(this.PictureUrl))
		{
			if (this.m_HttpRequestUid == -1L)
			{
				this.m_HttpRequestUid = CHttpRequestManager2.Instance.AddRequest(this.PictureUrl, new Action<CHttpRequest2>(this.OnPictureAsync));
			}
		}
		else
		{
			// The callback stays queued and runs when the next load finishes, whether it succeeds
			// or fails.
			CDralaviaDebug.LogError("No picture URL to download was given!");
		}
	}

	private void OnPictureAsync(CHttpRequest2 _Request)
	{
		// This is reset before the callbacks run, so that one of them can start a new request.
		this.m_HttpRequestUid = -1L;
		bool bSuccess = false;
		if (_Request != null && !_Request.HasErrors())
		{
			try
			{
				this.PictureTexture = _Request.m_WWW.texture;
				if (this.PictureTexture != null)
				{
					bSuccess = true;
				}
			}
			catch (Exception ex)
			{
				CDralaviaDebug.LogError("Error creating picture texture: " + ex);
			}
		}
		else
		{
			CDralaviaDebug.LogWarning("Error retrieving image! " + ((_Request != null) ? ("Request Error: " + _Request.GetError()) : "Request is null"));
		}
		this.TriggerCallbacks(this.PictureTexture, bSuccess);
	}

	private void TriggerCallbacks(Texture _texture, bool _bLoadSuccessful)
	{
		// Each callback is removed before it runs, so none runs twice, and callbacks queued during
		// the loop are drained too.
		while (this.m_Callbacks.Count > 0)
		{
			Action<Texture, bool> action = this.m_Callbacks[0];
			this.m_Callbacks.RemoveAt(0);
			action(_texture, _bLoadSuccessful);
		}
	}
}
