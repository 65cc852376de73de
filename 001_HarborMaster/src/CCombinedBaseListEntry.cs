/*
 * Base class for pooled entries of a CCombinedGuiListComponent. The pool calls OnPoolGet, which
 * runs NotifyPoolGet and then Configure. OnPoolRepool deactivates the entry, detaches it from its
 * GuiLogic and clears Parent. OnPoolDestroy detaches it and destroys its root GameObject. Buttons
 * are registered once per entry through DoRegisterButtons, and OnUpdate switches the root on or
 * off depending on whether it overlaps the parent's clipping rect.
 */
using System;
using UnityEngine;

using Dralavia;
using HarborMaster;
using HarborMaster.Gui;

public abstract class CCombinedBaseListEntry : CGuiLogicComponent, IPooledItem
{
    public Rect ClippingRect;

    private bool m_bButtonsRegistered = false;

    public CCombinedGuiListComponent ParentComponent
    {
        get
        {
            return (Parent as CCombinedGuiListComponent);
        }
    }

    public CCombinedBaseListEntry()
    {
        // AutoDeinit is off, so the entry's lifetime follows the pool callbacks below.
        AutoDeinit = false;
    }

    protected override void OnInitGuiElements()
    {
        base.OnInitGuiElements();


    }

    public abstract void RegisterButtons(CUGuiScreen _screen);

    public void DoRegisterButtons()
    {

        if (ParentComponent == null)
            throw new GameConfigException("Cant do Register Buttons while Parent Component not set !");
        if (ParentComponent.ParentLogic == null)
            throw new GameConfigException("Cant do Register Buttons while Parent Components ParentLogic not set !");


        // The flag is never reset, not even on repool, so a reused entry registers its buttons
        // only once; null screens are skipped.
        if (!m_bButtonsRegistered)
        {
            foreach (CUGuiScreen screen in ParentComponent.ParentLogic.GuiScreens)
            {
                if (screen != null)
                {
                    RegisterButtons(screen);
                }
            }

            m_bButtonsRegistered = true;
        }
    }

    protected override void OnDeinitGuiElements()
    {
        base.OnDeinitGuiElements();
    }

    protected abstract void Configure(System.Object _Param);


    public void OnPoolGet(System.Object _Param)
    {
        NotifyPoolGet(_Param);
        Configure(_Param);
    }

    public void OnPoolRepool()
    {
        NotifyRepool();
        // Parent is cleared last, after the entry has been removed from the GuiLogic reached
        // through it.
        Active = false;
        if (GuiLogic != null)
        {
            GuiLogic.RemoveGuiComponent(this);
        }
        Parent = null;
    }

    public void OnPoolDestroy()
    {
        if (GuiLogic != null)
        {
            GuiLogic.RemoveGuiComponent(this);
        }
        GameObject.Destroy(this.RootElement.gameObject);
    }

    public virtual void NotifyPoolGet(System.Object _Param)
    {

    }

    public virtual void NotifyRepool()
    {

    }
    public abstract float GetElementHeight();

    public virtual void AdjustTransform(Vector3 _vNewPos)
    {
        this.RootElement.localPosition = _vNewPos;
    }

    /// <summary>
    /// called when this element has been selected in a list
    /// </summary>
    /// <param name="_bSelected">true if selected</param>
    public virtual void SetSelected(bool _bSelected)
    {

    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        Rect worldRect = CGuiHelper.GetWorldRect(RootElement);

        // Overlaps with allowInverse true also matches rects with negative width or height.
        // Entries outside the clipping rect are deactivated, hiding them while scrolled out of
        // view.
        bool bVisible = ParentComponent.ClippingWorldRect.Overlaps(worldRect, true);
        RootElement.gameObject.SetActive(bVisible);
    }
}
