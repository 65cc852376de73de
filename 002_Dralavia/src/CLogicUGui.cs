/*
 * Adds Unity UI screens to a logic: it keeps their list, looks up named elements inside them, and
 * turns UI event triggers into press, click and generic callbacks keyed by a button identifier.
 * When SceneAutoRemove is false, OnEnd deactivates the screens and parks them in a static cache
 * keyed by GuiScene, and the next OnStart for the same scene reactivates them instead of starting
 * fresh. A static list of registered logics receives every click made in any other logic. On small
 * screens, OnStart scales each canvas once, but only for screens that did not come from the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Dralavia;

/*
 *  Logic derivate that brings support for Unity GUI.
 */
public class CLogicUGui : CLogic, IGuiCallbackReceiver
{

    /// <summary>
    /// One cached entry per scene: the scene name and the list of screens that belonged to the
    /// ending logic.
    /// </summary>
    public class CCachedSceneData
    {
        public string GuiScene;
        public List<CUGuiScreen> GuiScreens;
    }

    /// <summary>
    /// Static, so cached screens outlive the logic that created them and are handed to the next
    /// logic using the same GuiScene.
    /// </summary>
    private static Dictionary<string, CCachedSceneData> ms_CachedScenes = new Dictionary<string, CCachedSceneData>();
    /// <summary>
    /// Every logic in this list is told about clicks made in other logics; OnEnd removes the ending
    /// logic again.
    /// </summary>
    private static List<CLogicUGui> ms_GlobalButtonReleasedRecieverList = new List<CLogicUGui>();

    private List<CUGuiScreen> m_GuiScreens = new List<CUGuiScreen>();

    /// <summary>
    /// When set and it returns true, OnStart treats the device as a small screen.
    /// </summary>
    private static System.Func<bool> s_CheckSmallScreenFunc;

    public static System.Func<bool> CheckSmallScreenFunc { get { return s_CheckSmallScreenFunc; } set { s_CheckSmallScreenFunc = value; } }

    /// <summary>
    /// Unloads every cached scene by name and empties the cache, so later OnStart calls build their
    /// screens anew.
    /// </summary>
    public static void DestroyCachedScenes()
    {
        foreach (CLogicUGui.CCachedSceneData sd in ms_CachedScenes.Values)
        {
            UnityEngine.SceneManagement.SceneManager.UnloadScene(sd.GuiScene);
        }
        ms_CachedScenes.Clear();
    }

    //////////////////////////////////////////////////////////////////////
    public CLogicUGui()
    {
        m_bScreenInit = false;
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnLoad()
    {
        base.OnLoad();
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public override void OnStart()
    {
        bool bRestoredFromCache = false;
        // A cache hit is used only when this logic also keeps its scene; the entry is then removed
        // so it cannot be restored twice.
        if (!SceneAutoRemove && ms_CachedScenes.ContainsKey(GuiScene))
        {
            bRestoredFromCache = true;
            CCachedSceneData sd = ms_CachedScenes[GuiScene];
            foreach (CUGuiScreen screen in sd.GuiScreens)
            {
                // Screens are registered to this logic before being shown again, since OnEnd
                // unregistered them from the previous one.
                screen.RegisterToLogic(this);
                screen.gameObject.SetActive(true);
            }
            ms_CachedScenes.Remove(GuiScene);
        }

        // STD UI handling for small screen devices
        if (!bRestoredFromCache && CheckSmallScreenFunc != null && CheckSmallScreenFunc())
        {
            // Skipped for cached screens, which were already scaled on their first start.
            OnSmallScreenDevice();
        }

        base.OnStart();
    }
    //////////////////////////////////////////////////////////////////////

    public void RegisterToGlobalButtonReleasedRecieverList()
    {
        // The Contains check keeps a logic from being added twice, so it is notified once per
        // click.
        if (!ms_GlobalButtonReleasedRecieverList.Contains(this))
        {
            ms_GlobalButtonReleasedRecieverList.Add(this);
        }
    }

    public void DeRegisterToGlobalButtonReleasedRecieverList()
    {
        ms_GlobalButtonReleasedRecieverList.Remove(this);
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    //////////////////////////////////////////////////////////////////////
    public override void PostUpdate()
    {
    }

    //////////////////////////////////////////////////////////////////////
    public override void OnEnd()
    {
        // Every screen gets OnEnd first; only after that are the screens unregistered and cached.
        DeRegisterToGlobalButtonReleasedRecieverList();

        foreach (CUGuiScreen screen in GuiScreens)
        {
            // Screens whose GameObjects have been destroyed are skipped.
            if (screen != null && screen.gameObject != null)
            {
                screen.OnEnd();
            }
        }
        if (!SceneAutoRemove)
        {
            foreach (CUGuiScreen screen in GuiScreens)
            {
                if (screen != null && screen.gameObject != null)
                {
                    screen.UnregisterFromLogic();
                    screen.gameObject.SetActive(false);
                }
            }
            // Each GuiScene may have only one cached entry; the assignment below replaces any
            // existing one after the assert.
            CDralaviaDebug.Assert(ms_CachedScenes.ContainsKey(GuiScene) == false, "There is previously cached data for this GuiScene!");

            CCachedSceneData sd = new CCachedSceneData();
            sd.GuiScene = GuiScene;
            // The list object itself is stored, not a copy, so it is the same list this logic
            // holds in GuiScreens.
            sd.GuiScreens = GuiScreens;
            ms_CachedScenes[GuiScene] = sd;
        }
        base.OnEnd();
    }

    //////////////////////////////////////////////////////////////////////
    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public virtual void OnGuiEvent(string _EventName, bool _bEventBegin)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    //
    // UGUI Implementation Specials 
    //
    public virtual void OnUGuiEvent(EventTriggerType _EventType, UnityEngine.UI.Selectable _Selectable)
    {
        // Each branch picks the identifier the same way: CUGuiButtonData.m_ButtonIdentifier when
        // present and non-empty, otherwise the GameObject name. A click on a button named "BtnOk"
        // with no data component reports "BtnOk".
        switch (_EventType)
        {
            case EventTriggerType.PointerClick:
                CUGuiButtonData data = _Selectable.GetComponent<CUGuiButtonData>();
                if (data == null || string.IsNullOrEmpty(data.m_ButtonIdentifier))
                {
                    OnUGuiButtonClickEvent(_Selectable, _Selectable.name);
                }
                else
                {
                    OnUGuiButtonClickEvent(_Selectable, data.m_ButtonIdentifier);
                }
                break;
            case EventTriggerType.PointerDown:
                CUGuiButtonData dataButton = _Selectable.GetComponent<CUGuiButtonData>();
                if (dataButton == null || string.IsNullOrEmpty(dataButton.m_ButtonIdentifier))
                {
                    OnUGuiButtonPressEvent(_Selectable, _Selectable.name);
                }
                else
                {
                    OnUGuiButtonPressEvent(_Selectable, dataButton.m_ButtonIdentifier);
                }
                break;
            default:
                CUGuiButtonData data2 = _Selectable.GetComponent<CUGuiButtonData>();
                if (data2 == null || string.IsNullOrEmpty(data2.m_ButtonIdentifier))
                {
                    OnUGuiButtonEvent(_EventType, _Selectable, _Selectable.name);
                }
                else
                {
                    OnUGuiButtonEvent(_EventType, _Selectable, data2.m_ButtonIdentifier);
                }
                break;
        }
    }
    //////////////////////////////////////////////////////////////////////
    public void OnUGuiButtonClickEvent(UnityEngine.UI.Selectable _Button, string _Identifier)
    {
        // call all global button press recievers
        foreach (CLogicUGui logic in ms_GlobalButtonReleasedRecieverList)
        {
            // Global receivers are notified before this logic's own release handler, and whether
            // or not the click is valid.
            if (logic != this)
            {
                logic.OnUGuiGlobalButtonReleased(_Button, _Identifier);
            }
        }

        {
            bool isOn = true;

            // A toggle that has just been switched off counts as off, which suppresses the press
            // sound but not the release callback.
            if (_Button is UnityEngine.UI.Toggle)
            {
                UnityEngine.UI.Toggle toggle = (UnityEngine.UI.Toggle)_Button;

                if (!toggle.isOn)
                {
                    isOn = false;
                }
            }

            // Only a valid click reaches OnUGuiButtonReleased; EnableClickDelay then sets up the
            // delay that CInputManager applies to later clicks.
            if (CInputManager.IsValidClick)
            {
                if (isOn)
                {
                    CUGuiButtonData.PlayConfiguredPressSfx(_Button);
                }
                OnUGuiButtonReleased(_Button, _Identifier);
                CInputManager.EnableClickDelay();
            }
            else
            {
                // An invalid click is logged and dropped with no callback.
                CDralaviaDebug.LogError("BLOCK BUTTONCLICK RELEASED ON: " + _Button.name);
            }
        }
    }

    public void OnUGuiButtonPressEvent(UnityEngine.UI.Selectable _Button, string _Identifier)
    {
        OnUGuiButtonPressed(_Button, _Identifier);
    }
    //////////////////////////////////////////////////////////////////////
    public virtual void OnUGuiButtonEvent(EventTriggerType _EventType, UnityEngine.UI.Selectable _Button, string _Identifier)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public virtual void OnUGuiButtonPressed(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public virtual void OnUGuiButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public virtual void OnUGuiGlobalButtonReleased(UnityEngine.UI.Selectable _Button, string _EventIdentifier)
    {
    }
    //////////////////////////////////////////////////////////////////////

    //////////////////////////////////////////////////////////////////////
    public UnityEngine.RectTransform FindTransform(string _TransformName)
    {
        // Screens are searched in list order and the first GameObject found wins; if it has no
        // RectTransform the result is null, even when a later screen would match.
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject go = CUnityUtils.FindGameObject(screen.gameObject, _TransformName);
                if (go != null)
                {
                    UnityEngine.RectTransform transform = go.GetComponent<UnityEngine.RectTransform>();
                    return transform;
                }
            }
        }
        return null;
    }
    public UnityEngine.RectTransform FindTransform(string _TransformName, bool _bCheck)
    {
        UnityEngine.RectTransform transform = FindTransform(_TransformName);
        // With _bCheck false the assert always passes, so this overload behaves like the one
        // without the flag.
        CDralaviaDebug.Assert(_bCheck == false || transform != null, "GameObject '" + _TransformName + "' is missing or is missing a RectTransform component!");
        return transform;
    }
    public UnityEngine.EventSystems.UIBehaviour FindElement(string _ElementName)
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject go = CUnityUtils.FindGameObject(screen.gameObject, _ElementName);
                if (go != null)
                {
                    UnityEngine.EventSystems.UIBehaviour element = go.GetComponent<UnityEngine.EventSystems.UIBehaviour>();
                    return element;
                }
            }
        }
        return null;
    }
    public UnityEngine.EventSystems.UIBehaviour FindElement(string _ElementName, bool _bCheck)
    {
        UnityEngine.EventSystems.UIBehaviour element = FindElement(_ElementName);
        CDralaviaDebug.Assert(_bCheck == false || element != null, "GameObject '" + _ElementName + "' is missing or is missing a UIBehaviour component!");
        return element;
    }
    public T FindElement<T>(string _ElementName) where T : UnityEngine.Behaviour
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                GameObject go = CUnityUtils.FindGameObject(screen.gameObject, _ElementName);
                if (go != null)
                {
                    T element = go.GetComponent<T>();
                    return element;
                }
            }
        }
        // default(T) is null here because T is constrained to a Behaviour class.
        return default(T);
    }
    public T FindElement<T>(string _ElementName, bool _bCheck)
        where T : UnityEngine.EventSystems.UIBehaviour
    {
        T element = FindElement<T>(_ElementName);
        CDralaviaDebug.Assert(_bCheck == false || element != null, "GameObject '" + _ElementName + "' is missing or is missing a component of type " + typeof(T) + "!");
        return element;
    }
    public List<T> FindElements<T>() where T : UnityEngine.EventSystems.UIBehaviour
    {
        foreach (CUGuiScreen screen in GuiScreens)
        {
            if (screen != null)
            {
                // Returns the results from the first non-null screen only; later screens are not
                // searched.
                return CUnityUtils.FindScripts<T>(screen.gameObject);
            }
        }
        return null;
    }

    //////////////////////////////////////////////////////////////////////
    public string GuiScene
    {
        get
        {
            // GuiScene is another name for the base Scene value, and both the scene cache and the
            // cache lookup are keyed by it.
            return Scene;
        }
        set
        {
            Scene = value;
        }
    }

    //////////////////////////////////////////////////////////////////////
    public List<CUGuiScreen> GuiScreens 
    { 
        get
        {
            return m_GuiScreens;
        }
        set
        {
            m_GuiScreens = value;
        }
    }
    //////////////////////////////////////////////////////////////////////
    internal void AddScreen(CUGuiScreen _GuiScreen)
    {
        // ParentLogic is set before nulls are stripped, so the new screen always ends up linked to
        // this logic.
        GuiScreens.Add(_GuiScreen);
        _GuiScreen.ParentLogic = this;

        // remove nulls to fix gui widget ptrs that got unloaded
        while (GuiScreens.Remove(null)) ;
    }

    //////////////////////////////////////////////////////////////////////
    protected virtual void OnSmallScreenDevice()
    {
        CDralaviaDebug.LogError("OnSmallScreenDevice");

        for (int i = 0; i < GuiScreens.Count; ++i)
        {
            // The factor is multiplied in rather than assigned, so a canvas at 1.0 with an adjust
            // factor of 0.8 ends at 0.8; a second call would scale it again to 0.64.
            GuiScreens[i].Canvas.scaleFactor = GuiScreens[i].Canvas.scaleFactor * GuiScreens[i].SmallScreenAdjustFactor;

            if (CGuiManager.Instance != null)
            {
                // ResolutionChanged is called once for each screen scaled, not once in total.
                CGuiManager.Instance.ResolutionChanged();
            }
        }
    }

    //////////////////////////////////////////////////////////////////////
}
