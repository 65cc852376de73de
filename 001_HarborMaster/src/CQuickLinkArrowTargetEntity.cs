/*
 * Arrow target bound to a game entity. InitEntity connects the entity's click event to the base
 * click notification. Update shows the arrow while an entity is set and places it through the iso
 * position syncer, with this object as the sync target. DeInit unhooks the click handler and
 * clears the entity. Any open GUI logic flagged as popup counts as covering the arrow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CQuickLinkArrowTargetEntity : CQuickLinkArrowTargetBase, ISyncTarget
{
  private CEntity m_Entity;

  public override EQuickLinkArrowTargetType TargetType
  {
    get
    {
      return EQuickLinkArrowTargetType.ENTITY;
    }
  }

  public override bool IsAnyPopupLogicAbove()
  {
    // Layering is not considered: any GUI logic flagged as popup is enough.
    List<CGuiLogicBase> logics = CLogicManager.Instance.GetLogics<CGuiLogicBase>();
    IEnumerator<CGuiLogicBase> enumerator = logics.GetEnumerator();
    while (enumerator.MoveNext())
    {
      if (enumerator.Current.IsPopup)
        return true;
    }
    return false;
  }

  public bool IsEntityTypeOf(System.Type _type)
  {
    if (this.m_Entity == null)
      return false;
    System.Type type = this.m_Entity.GetType();
    // True for the exact type or any subclass, e.g. passing CEntity matches every entity. A null
    // entity gives false.
    if (!(type == _type))
      return type.IsSubclassOf(_type);
    return true;
  }

  public void InitEntity(CEntity _entity)
  {
    this.m_Entity = _entity;
    // A null entity is allowed; Update then keeps the arrow hidden.
    if (this.m_Entity == null)
      return;
    this.m_Entity.m_OnClick += new System.Action<CEntity>(this.OnClick);
  }

  public override void DeInit()
  {
    if (this.m_Entity != null)
      this.m_Entity.m_OnClick -= new System.Action<CEntity>(this.OnClick);
    this.m_Entity = null;
    base.DeInit();
  }

  public override void Update(CIsoPositionSyncer _Syncer)
  {
    this.m_bArrowVisible = this.m_Entity != null;
    if (this.m_Entity != null)
    {
      // Automatic syncing is switched off, and one Sync call with this object as target gives the
      // arrow position.
      _Syncer.SyncEnabled = false;
      _Syncer.SyncToVisual = this;
      this.m_ArrowPosition = _Syncer.Sync();
    }
    base.Update(_Syncer);
  }

  private void OnClick(CEntity _Entity)
  {
    this.HandleArrowTargetClicked();
  }

  public Vector3 GetClaimPosition()
  {
    // The cast to UnityEngine.Object uses Unity's null check, which also treats a destroyed visual
    // as missing. In that case, or with no entity, the zero vector is returned.
    if (this.m_Entity != null && (Object) this.m_Entity.Visual != (Object) null)
      return this.m_Entity.Visual.GetClaimPosition();
    return Vector3.zero;
  }

  public void OnOverheadButtonPressed(string _ElementId, Selectable _Button)
  {
  }

  public string ToInfoString()
  {
    // Requires both an entity and its visual to be set.
    return this.m_Entity.Visual.ToInfoString();
  }
}
