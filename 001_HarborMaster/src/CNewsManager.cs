/*
 * Keeps news items from the backend in a dictionary keyed by id, merges them with read state saved
 * in PlayerPrefs, and turns items that should show into dialogs or bar buttons. RequestNews hands
 * OnNews to the backend. OnNews adds or updates each JSON entry, then reports success or failure
 * to the stored callback. The first added entry creates the dictionary and loads the saved
 * entries, so server data for a known id updates that entry instead of being added twice. Activate
 * shows current news, full-screen items first, and StoreNewsSettings saves the id and LastRead of
 * items that no longer show.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Dralavia;
using HarborMaster;
using SimpleJSON;

public class CNewsManager : CSerializableManagerBase
{
	static CNewsManager s_Instance = null;
	public static CNewsManager Instance
	{
		get { return s_Instance; }
	}

	/// <summary>
	/// Callback of the latest RequestNews; a second request made before the first answer arrives
	/// replaces it.
	/// </summary>
	private System.Action<CAsyncResponse> m_OnRequestDone = null;
	private Dictionary<int, CNewsData> m_News = null;

	protected override void OnAddManager()
	{
		base.OnAddManager();

		s_Instance = this;
	}

	internal void RequestNews(System.Action<CAsyncResponse> _OnRequestDone)
	{
		m_OnRequestDone = _OnRequestDone;
		CBackendServicesManager.Instance.RequestNews(OnNews);
	}

	private void OnNews(JSONNode _NewsArray)
	{
		if (_NewsArray != null)
		{
			// A non-null node is treated as an array of news objects.
			JSONArray jsonNewsArray = _NewsArray as JSONArray;
			for (int i = 0; i < jsonNewsArray.Count; i++)
			{
				JSONNode jsonNews = jsonNewsArray[i];
				AddNews(jsonNews);
			}
		}
		if (m_OnRequestDone != null)
		{
			// Reports COkResponse whenever a node arrived, even an empty array, and an error
			// response only for a null node.
			m_OnRequestDone(_NewsArray != null ? (CAsyncResponse)(new COkResponse()) : (CAsyncResponse)(new CErrorResponse(CErrorResponse.ERR_GENERAL, "Could not receive news")));
		}
	}

	private void AddNews(JSONNode _News)
	{
		CDralaviaDebug.LogWarning("Adding news: " + _News.ToString());
		int newsId = _News["_id"].AsInt;

		// Saved entries are loaded right after the dictionary is created, because LoadNewsSettings
		// adds through AddNews(int, CNewsData), which needs the dictionary to exist.
		if (m_News == null)
		{
			m_News = new Dictionary<int, CNewsData>(16);
			LoadNewsSettings();
		}

		CNewsData existingNewsData = null;
		// A known id, whether from saved settings or an earlier response, is refreshed in place
		// with FromJsonNode.
		if (m_News.TryGetValue(newsId, out existingNewsData))
		{
			existingNewsData.FromJsonNode(_News);
		}
		else
		{
			CNewsData newsData = new CNewsData(newsId, _News);
			AddNews(newsId, newsData);
		}
	}

	public void AddNews(int _newsId, CNewsData _newsData)
	{
		// Dictionary.Add throws on an existing key, so callers must check the id first, as
		// AddNews(JSONNode) does.
		m_News.Add(_newsId, _newsData);
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();

		s_Instance = null;
	}

	protected override void OnUpdateManager( float _TimeElapsed )
	{
		base.OnUpdateManager( _TimeElapsed );
	}

	/// <summary>
	/// Collects the items whose ShouldShow is false; returns null rather than an empty list when
	/// there are none.
	/// </summary>
	private List<CNewsData> GetProcessedNews()
	{
		List<CNewsData> processedNews = null;
		if (m_News != null)
		{
			foreach (var item in m_News.Values)
			{
				if (item != null && !item.ShouldShow())
				{
					if (processedNews == null)
					{
						processedNews = new List<CNewsData>();
					}
					processedNews.Add(item);
				}
			}
		}
		return processedNews;
	}

	internal void StoreNewsSettings()
	{
		List<CNewsData> processedNews = GetProcessedNews();
		if (processedNews != null)
		{
			// Layout: an int count, then NewsId and LastRead for each item, all stored as Base64
			// under the NEWS key. With no processed items nothing is written, and any earlier
			// value stays.
			MemoryStream memStream = new MemoryStream(1024);
			CUtils.WriteToStream(memStream, processedNews.Count);
			for (int i = 0; i < processedNews.Count; i++)
			{
				CUtils.WriteToStream(memStream, processedNews[i].NewsId);
				CUtils.WriteToStream(memStream, processedNews[i].LastRead);
			}

			string base64Encoded = DralaviaConvert.ToBase64String(memStream.ToArray());

			PlayerPrefs.SetString("NEWS", base64Encoded);
		}
	}

	private void LoadNewsSettings()
	{
		if (PlayerPrefs.HasKey("NEWS"))
		{
			byte[] base64Decoded = DralaviaConvert.FromBase64String(PlayerPrefs.GetString("NEWS"));
			MemoryStream memStream = new MemoryStream(base64Decoded);

			// Reads back the layout that StoreNewsSettings writes; each entry becomes a CNewsData
			// built from its id and last-read value only.
			int numNews = CUtils.ReadFromStreamInt(memStream);
			for (int i = 0; i < numNews; i++)
			{
				int newsId = CUtils.ReadFromStreamInt(memStream);
				int lastRead = CUtils.ReadFromStreamInt(memStream);
				AddNews(newsId, new CNewsData(newsId, lastRead));
			}

		}
	}

	public void ShowNewsPopupsIfAnyNews()
	{
		List<CNewsData> news = GetCurrentNewsData();
		if (news == null)
			return;

		news.Sort(SortCurrentNewsData);

		for (int i = 0; i < news.Count; i++)
		{
			CNewsData newsData = news[i];

			ShowNewsPopup(newsData);
		}
	}

	public void ShowNewsPopup(CNewsData _newsData)
	{
		// Without a picture the text-only scene is used; otherwise the picture load starts early,
		// with no callback.
		if (_newsData.Picture.IsEmpty)
		{
			_newsData.DialogScene = "NewsDialog_TextOnly";
		}
		else
		{
			_newsData.Picture.GetPictureAsync(null);
		}

		// Popup queues the dialog at once. Icon waits for its icon, then adds a premium bar
		// button. Fullscreen waits for the picture and queues the dialog only if the load
		// succeeded. Any other type only logs an error.
		if (_newsData.NewsType == ENewsType.Popup)
		{
			CNewsDialogParams logicParams = new CNewsDialogParams("NewsDialog", _newsData);
			CLogicQueueManager.Instance.QueueLogic<CNewsDialog>(logicParams);
		}
		else if (_newsData.NewsType == ENewsType.Icon)
		{
			_newsData.Icon.GetPictureAsync((Texture _texture, bool _bSuccess) =>
			{
				if (_bSuccess)
				{
					CPremiumPackagesBarButtonData data = new CPremiumPackagesBarButtonData();
					data.Sprite = _newsData.Icon;
					data.CategoryId = EPremiumPackagesBarButtonCategory.ICONIZED_NEWS;
					data.UserData = _newsData;
					data.Tag = _newsData.InternalTag;
					data.Callback = OnIconizedNewsButtonPressed;
					CMainGUI.Instance.PremiumPackagesBar.AddButton(data);
				}
				else
				{
					CDralaviaDebug.LogError("Loading Icon Image failed! URL: " + _newsData.Picture.PictureUrl);
				}
			});
		}
		else if (_newsData.NewsType == ENewsType.Fullscreen)
		{
			// Overrides the scene chosen above for full-screen items.
			_newsData.DialogScene = "NewsDialogFullScreen";
			_newsData.Picture.GetPictureAsync((Texture _texture, bool _bSuccess) =>
			{
				if (_bSuccess)
				{					
					CNewsDialogParams logicParams = new CNewsDialogParams("NewsDialog", _newsData);
					CLogicQueueManager.Instance.QueueLogic<CNewsDialog>(logicParams);
				}
				else
				{
					CDralaviaDebug.LogError("Loading Fullscreen News Image failed! URL: " + _newsData.Picture.PictureUrl);
				}
			});
		}
		else
		{
			CDralaviaDebug.LogError("News type not handled: " + _newsData.NewsType);
		}
	}

	private void OnIconizedNewsButtonPressed(object _userdata)
	{
		CNewsDialog dialog = CLogicManager.Instance.GetLogic<CNewsDialog>();
		// Opens the dialog directly only when no CNewsDialog is active, so repeated icon presses
		// don't stack dialogs.
		if (dialog == null)
		{
			CNewsData newsData = (CNewsData)_userdata;
			CNewsDialogParams logicParams = new CNewsDialogParams("NewsDialog", newsData);
			CLogicManager.Instance.AddLogic<CNewsDialog>(logicParams);
		}
	}

	public Dictionary<int, CNewsData> GetAllNewsData()
	{
		return m_News;
	}

	private List<CNewsData> GetCurrentNewsData()
	{
		List<CNewsData> currentNews = null;
		if (m_News != null)
		{
			foreach (var item in m_News.Values)
			{
				if (item != null && item.ShouldShow())
				{
					if (currentNews == null)
					{
						currentNews = new List<CNewsData>();
					}
					currentNews.Add(item);
				}
			}
		}
		return currentNews;
	}

	private int SortCurrentNewsData(CNewsData _a, CNewsData _b)
	{
		// Full-screen items sort first, then higher ids. Example: full-screen a against popup b
		// gives 0 - 1 = -1, so a comes first; popups with ids 3 and 7 give 7 - 3 = 4, so 7 comes
		// first.
		int result = (_b.NewsType == ENewsType.Fullscreen ? 1 : 0) - (_a.NewsType == ENewsType.Fullscreen ? 1 : 0);
		if (result == 0)
		{
			return _b.NewsId - _a.NewsId;
		}
		return result;
	}

	internal void Activate()
	{
		CDralaviaDebug.Log("CNewsManager activated");
		ShowNewsPopupsIfAnyNews();
	}
}
