using UnityEngine;

using Dralavia.VSL;
using VSL = Dralavia.VSL;

[VSL.VSLNode("Entity Info", "Value Provider/")]
public class CQuestEntityInfo : VSL.CVSLNode
{	
	
	[NodeInputContactField("Entity")]
	protected CEntityContact m_Entity;
	
	[NodeOutputContactField("UID")]
	protected CIntContact m_UIDContact;
	
	[NodeOutputContactField("ID")]
	protected CIntContact m_IDContact;
	
	[NodeOutputContactField("Type Name")]
	protected CStringContact m_TypeContact;
	
	[NodeOutputContactField("Linked Entity")]
	protected CEntityContact m_LinkedEntity;
	
	[NodeOutputContactField("Linked Entity Id")]
	protected CIntContact m_LinkedEntityId;
	
	public CQuestEntityInfo () : base() {
	}

	public override void  Update ()
	{
		base.Update ();
		
		// Null is passed on so overrides reset their own outputs too.
		if(m_Entity.Value != null)
		{
			UpdateOutputs(m_Entity.Value);
		}else
		{
			UpdateOutputs(null);
		}
	}

    /// <summary>
    /// Inheritors of this node require to override this method. Do not forget to call the base method, 
    /// as it handles the basic inputs. Also you need to handle the case that the _entity is null!
    /// </summary>
    /// <param name="_entity"></param>
	protected virtual void UpdateOutputs(CEntity _entity)
	{
        if (_entity != null)
        {
            m_UIDContact.Value = _entity.uid;
            m_IDContact.Value = _entity.EntityId;
            m_TypeContact.Value = _entity.GetType().Name;
            // Linked outputs may be absent, so each is checked before use.
            if (m_LinkedEntity != null)
            {
                m_LinkedEntity.Value = _entity.LinkedEntity;
            }
            if (m_LinkedEntityId != null)
            {
                // Reads the linked entity output; if that contact is missing this dereferences
                // null.
                m_LinkedEntityId.Value = (m_LinkedEntity.Value != null ? m_LinkedEntity.Value.EntityId : -1);
            }
        }
        else
        {
            m_IDContact.Value = -1;
            m_UIDContact.Value = -1;
            m_TypeContact.Value = string.Empty;
            if (m_LinkedEntity != null)
            {
                m_LinkedEntity.Value = null;
            }
            if (m_LinkedEntityId != null)
            {
                m_LinkedEntityId.Value = -1;
            }
        }
	}
}
