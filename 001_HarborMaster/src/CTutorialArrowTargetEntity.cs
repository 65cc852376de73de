/*
 * Points a tutorial arrow at one game entity, found either by UID or as the first entity of a type
 * id, and looked up lazily because the entity may not exist yet when the target is created. Each
 * Update retries the lookup until it succeeds, then hooks the entity's click event and feeds the
 * arrow position through the syncer, with this object as its visual source. DeinitArrow undoes the
 * hook. The selection filter lets only that entity through, and both settings are stored as XML
 * attributes.
 */
using Dralavia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CTutorialArrowTargetEntity : CTutorialArrowTargetBase, ISyncTarget
{
    /// <summary>
    /// Holds either an entity UID or, when m_ByEntityId is set, an EEntityId value cast to int.
    /// </summary>
    private int  m_EntityUID;
    private bool m_ByEntityId;
    private CEntity m_Entity;

    public CTutorialArrowTargetEntity() { }

    public override ETutorialArrowTargetType TargetType
    {
        get { return ETutorialArrowTargetType.ENTITY; }
    }

    public int EntityUID      { get { return m_EntityUID;  } set { m_EntityUID  = value; } }
    public bool ByEntityId    { get { return m_ByEntityId; } set { m_ByEntityId = value; } }

    /// <summary>
    /// Reports true if any registered GUI logic is a popup; the order of the popups is not
    /// considered.
    /// </summary>
    public override bool IsAnyPopupLogicAbove()
    {
        List<CGuiLogicBase> gs = CLogicManager.Instance.GetLogics<CGuiLogicBase>();
        foreach (CGuiLogicBase gui in gs)
        {
            if (gui.IsPopup)
                return true;
        }
        return false;
    }

    public override void Update(CIsoPositionSyncer _Syncer)
    {
        if (m_Entity == null)  // lazy entity retriever workaround
        {
            if(m_ByEntityId)
            {
                // In type-id mode the first entity of that type is taken; with none, m_Entity
                // stays null and the lookup repeats on the next Update.
                List<CEntity> ents = CEntityManager.Instance.GetAllEntitiesOfType<CEntity>((EEntityId)m_EntityUID);
                if(ents.Count > 0)
                    m_Entity = ents[0];
            }
            else
            {
                m_Entity = CEntityManager.Instance.GetEntityByUIDOrNull(m_EntityUID);
            }

            if(m_Entity != null)
            {
                // Subscribed once, when the entity is first resolved; DeinitArrow removes this
                // handler.
                m_Entity.m_OnClick += OnClick;
            }
        }
        // The arrow stays hidden until the entity is found.
        m_bArrowVisible = m_Entity != null;
        if (m_Entity != null)
        {
            // Registers this object as the syncer's visual source and stores the position Sync
            // returns as the arrow position.
            _Syncer.SyncEnabled = false;
            _Syncer.SyncToVisual = this;
            m_ArrowPosition = _Syncer.Sync();
        }


        base.Update(_Syncer);
    }

    public override void DeinitArrow(CQuestTutorialArrowNode _Owner)
    {
        // Ignores calls from a node that does not own this target.
        if(m_Owner != _Owner)
            return;
        
        base.DeinitArrow(_Owner);
        if(m_Entity != null)
        {
            // Removing the handler keeps clicks on the entity from reaching a deinitialised
            // target, and clearing the field makes the next Update look the entity up again.
            m_Entity.m_OnClick -= OnClick;
            m_Entity = null;
        }
    }

    private void OnClick(CEntity _Entity)
    {
        this.HandleArrowTargetClicked();
    }

    public override void Serialize(Dralavia.Xml.XmlNode myNode)
    {
        base.Serialize(myNode);

        // bool.ToString writes "True" or "False", which ParseBool reads back in Deserialize.
        Dralavia.Xml.XmlHelper.AddAttribute(myNode, "entityUid", m_EntityUID.ToString());
        Dralavia.Xml.XmlHelper.AddAttribute(myNode, "byEntityId", m_ByEntityId.ToString());
    }

    public override void Deserialize(Dralavia.Xml.XmlNode myNode)
    {
        base.Deserialize(myNode);

        Dralavia.Xml.XmlHelper.ParseInt(myNode, "entityUid", out m_EntityUID);
        Dralavia.Xml.XmlHelper.ParseBool(myNode, "byEntityId", out m_ByEntityId);
    }

    // --------------- filters
    public override bool IsButtonEventAllowed(EventTriggerType EventType, MonoBehaviour Button)
    {
        return false;
    }

    public override string GetButtonFilterDebugInfo()
    {
        return "CTutorialArrowTargetEntity: [None]";
    }

    public override bool EntityAllowed(CEntity selected, bool release)
    {
        // Only the resolved entity passes the selection filter.
        return selected == m_Entity;
    }


    public Vector3 GetClaimPosition()
    {
        // Falls back to the origin when the entity or its visual is missing.
        if(m_Entity != null && m_Entity.Visual != null)
            return m_Entity.Visual.GetClaimPosition();
        return Vector3.zero;
    }

    public void OnOverheadButtonPressed(string _ElementId, UnityEngine.UI.Selectable _Button)
    {
    }


    public override string GetSelectionFilterDebugInfo()
    {
        return "CTutorialArrowTargetEntity: " + (m_Entity == null ? "None" : m_Entity.uid.ToString());
    }

    public string ToInfoString()
    {
        return m_Entity.Visual.ToInfoString();
    }

}
