/*
 * Holds one news item: its active window, images, texts, type and display settings. It is filled
 * from a JSON node by FromJsonNode or built from an id and a last-read time only. Times are whole
 * Unix seconds. SetRead stamps the current time and asks CNewsManager to store settings.
 * ShouldShow compares that stamp with the end time and the repeat frequency to decide whether the
 * item is displayed.
 */
using System;
using UnityEngine;
using SimpleJSON;
using EnumExtensions;



public class CNewsData
{
    private int m_Begin;
    private int m_End;
    private CAsyncTextureHolder m_icon = new CAsyncTextureHolder();
    private CAsyncTextureHolder m_picture = new CAsyncTextureHolder();
    private string m_Message;
    private string m_Topic;
    private string m_InternalTag;
    private ENewsFrequency m_Frequency;
    private ENewsType m_NewsType;
    private ENewsConfirmAction m_ConfirmAction;
    private Color m_BackgroundColor = Color.black;
    private string m_DialogScene = "NewsDialog";

    private int m_NewsId = int.MinValue;
    /// <summary>
    /// int.MinValue marks an item that has never been read; ShouldShow shows such an item as long
    /// as it has not expired.
    /// </summary>
    private int m_LastRead = int.MinValue;

    public CNewsData(int _NewsId)
    {
        this.m_NewsId = _NewsId;
    }

    /// <summary>
    /// Builds an item from an id and a last-read time only; the content fields keep their defaults.
    /// </summary>
    internal CNewsData(int _NewsId, int _LastRead)
        : this(_NewsId)
    {
        this.m_LastRead = _LastRead;
    }

    /// <summary>
    /// m_LastRead stays int.MinValue here, so a freshly parsed item counts as unread.
    /// </summary>
    internal CNewsData(int _NewsId, JSONNode _NewsJson)
        : this(_NewsId)
    {
        this.FromJsonNode(_NewsJson);
    }

    public int Begin
    {
        get { return this.m_Begin; }
        set { this.m_Begin = value; }
    }

    public int End
    {
        get { return this.m_End; }
        set { this.m_End = value; }
    }

    public CAsyncTextureHolder Icon
    {
        get { return this.m_icon; }
    }

    public CAsyncTextureHolder Picture
    {
        get { return this.m_picture; }
    }

    public string Message
    {
        get { return this.m_Message; }
        set { this.m_Message = value; }
    }

    public string Topic
    {
        get { return this.m_Topic; }
        set { this.m_Topic = value; }
    }

    public string InternalTag
    {
        get { return this.m_InternalTag; }
        set { this.m_InternalTag = value; }
    }

    public ENewsFrequency Frequency
    {
        get { return this.m_Frequency; }
        set { this.m_Frequency = value; }
    }

    public ENewsType NewsType
    {
        get { return this.m_NewsType; }
        set { this.m_NewsType = value; }
    }

    public ENewsConfirmAction ConfirmAction
    {
        get { return this.m_ConfirmAction; }
        set { this.m_ConfirmAction = value; }
    }

    public Color BackgroundColor
    {
        get { return this.m_BackgroundColor; }
        set { this.m_BackgroundColor = value; }
    }

    public string DialogScene
    {
        get { return this.m_DialogScene; }
        set { this.m_DialogScene = value; }
    }

    public int NewsId
    {
        get { return this.m_NewsId; }
    }

    public int LastRead
    {
        get { return this.m_LastRead; }
    }

    internal void FromJsonNode(JSONNode _NewsJson)
    {
        // Both times are read from the sec field of the begin and end objects.
        this.m_Begin = _NewsJson["begin"]["sec"].AsInt;
        this.m_End = _NewsJson["end"]["sec"].AsInt;

        this.m_picture.PictureUrl = _NewsJson["imagelink"];
        this.m_icon.PictureUrl = _NewsJson["iconlink"];

        this.m_Topic = _NewsJson["topic"];
        this.m_Message = _NewsJson["message"];
        this.m_InternalTag = _NewsJson["tag"];

        var strFrequency = (string)_NewsJson["frequency"];
        this.m_Frequency = strFrequency.ToEnum<ENewsFrequency>(ENewsFrequency.Daily);

        var strNewsType = (string)_NewsJson["newstype"];
        this.m_NewsType = strNewsType.ToEnum<ENewsType>(ENewsType.Normal);

        var strConfirmAction = (string)_NewsJson["confirmaction"];
        this.m_ConfirmAction = strConfirmAction.ToEnum<ENewsConfirmAction>(ENewsConfirmAction.Close);

        this.m_BackgroundColor = HarborMaster.CMiscUtils.ParseHTMLColor(_NewsJson["bgcolor"]);

        // A missing "scene" key keeps the "NewsDialog" default.
        var strScene = (string)_NewsJson["scene"];
        // An empty "scene" string also keeps the default.
        if (!string.IsNullOrEmpty(strScene))
            this.m_DialogScene = strScene;
    }

    /// <summary>
    /// Current Unix time in whole seconds; ShouldShow compares it directly with End and LastRead,
    /// so those must be in the same units.
    /// </summary>
    private int GetNow()
    {
        var timeSpan = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        return (int)timeSpan.TotalSeconds;
    }

    internal void SetRead()
    {
        this.m_LastRead = this.GetNow();

        // Settings are stored only when a manager exists; otherwise the stamp lives only in this
        // object.
        if (CNewsManager.Instance != null)
        {
            CNewsManager.Instance.StoreNewsSettings();
        }
    }
    
    internal bool ShouldShow()
    {
        var now = this.GetNow();

        // An End of -1 or below disables expiry. Any other End before now hides the item,
        // including an End left at 0.
        if (this.m_End > -1 && this.m_End < now)
        {
            return false;
        }

        // An item that has never been read shows regardless of frequency.
        if (this.m_LastRead == int.MinValue)
        {
            return true;
        }

        switch (this.m_Frequency)
        {
            case ENewsFrequency.Always:
                return true;
            // Once: after the first read the item never shows again.
            case ENewsFrequency.Once:
                break;
            case ENewsFrequency.Hourly:
                // Shows again once the last read is over an hour old: read at now-4000 shows, read
                // at now-100 does not.
                if (this.m_LastRead < now - 3600)
                    return true;
                break;
            case ENewsFrequency.Daily:
                // Same rule for a day (86400 s); weekly below uses a week (604800 s).
                if (this.m_LastRead < now - 86400)
                    return true;
                break;
            case ENewsFrequency.Weekly:
                if (this.m_LastRead < now - 604800)
                    return true;
                break;
        }
        // Falling out of the switch, including any frequency not listed, hides the item.
        return false;
    }
}
