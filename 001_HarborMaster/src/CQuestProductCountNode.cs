/*
 * Counts the product slots holding ProductType in every factory building whose description id
 * equals EntityId, and publishes that number on the Count output. Update recomputes the count from
 * scratch each time. The graph asks for that update once when the script starts, and again
 * whenever the production manager reports a matching resource from a matching owner. m_TmpCount is
 * shared between Update and the per-factory callback, so Update must reset it before iterating.
 */
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;
using UnityEngine;
using HarborMaster;

[VSLNode("Product Count", "Value Provider/")]
[NodeOutputContact("Count", typeof(CIntContact))]
public class CQuestProductCountNode : CVSLNode
{
    /// <summary>
    /// Running total filled by SumProductInFactory during one Update; its value is only meaningful
    /// right after that iteration.
    /// </summary>
    private int m_TmpCount;
    public int EntityId;
    public CRTypes.EResourceType ProductType = CRTypes.EResourceType.PRODUCT_1;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);

        if(CProductionManager.Instance != null)
        {
            CProductionManager.Instance.OnResourceProduced += OnResourceProduced;
        }
    }

    public override void OnVSLStarted(bool _isNew)
    {
        base.OnVSLStarted(_isNew);

        ParentContainer.NotifyNodeNeedsUpdate(this);
    }

    public override void OnFinished()
    {
        if(CProductionManager.Instance != null)
        {
            CProductionManager.Instance.OnResourceProduced -= OnResourceProduced;
        }

        base.OnFinished();
    }

    void OnResourceProduced(CProducedResource _resource)
    {
        // Only productions of the watched type from an owner with this entity id trigger a
        // recount; all others leave the output as it is.
        if(_resource.Producer.Owner.DescriptionContainer.Id == EntityId
            && _resource.ResourceData.type == ProductType)
        {
            ParentContainer.NotifyNodeNeedsUpdate(this);
        }
    }

    public override void Update()
    {
        base.Update();

        m_TmpCount = 0;
        // Example: two matching factories with product slots [P1, P1, P2] and [P1], and
        // ProductType P1, give a count of 3. Slots are counted, not amounts.
        CEntityManager.Instance.ForEachEntityOfType<CEntityBuildingFactory>(SumProductInFactory);

        CGenericNodeContactValue<int> count = GetOutput("Count") as CGenericNodeContactValue<int>;
        if(count != null)
        {
            count.Value = m_TmpCount;
        }
    }

    void SumProductInFactory(CEntityBuildingFactory _factory)
    {
        if(_factory.DescriptionContainer.Id != EntityId)
        {
            return;
        }

        List<CSlotBase> slots = _factory.GetSlots(CRTypes.ESlotType.PRODUCT);
        foreach(CSlotBase slot in slots)
        {
            // Slots returned for the PRODUCT slot type must be CSlotProduct, otherwise this cast
            // throws.
            CSlotProduct product = (CSlotProduct)slot;
            if(product.Product == ProductType)
            {
                m_TmpCount++;
            }
        }
    }

    public override void Serialize(XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlAttribute entityIdAttrib = new XmlAttribute(myNode);
        entityIdAttrib.Name = "entityId";
        entityIdAttrib.InnerText = this.EntityId.ToString();
        myNode.AddAttribute(entityIdAttrib);

        XmlAttribute productTypeAttrib = new XmlAttribute(myNode);
        productTypeAttrib.Name = "productType";
        productTypeAttrib.InnerText = this.ProductType.ToString();
        myNode.AddAttribute(productTypeAttrib);
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        int parsedId = 0;
        // A missing or unparsable attribute leaves the current field value in place.
        if(XmlHelper.ParseInt(myNode, "entityId", out parsedId))
        {
            this.EntityId = parsedId;
        }

        CRTypes.EResourceType parsedType = CRTypes.EResourceType.UNKNOWN;
        if(XmlHelper.ParseEnum<CRTypes.EResourceType>(myNode, "productType", out parsedType))
        {
            ProductType = parsedType;
        }
    }
}
