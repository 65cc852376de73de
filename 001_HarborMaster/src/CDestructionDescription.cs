/*
 * Holds optional resource cost and reward tables for destroying something, read from the "costs"
 * and "reward" children of an XML node. It reports whether destruction is configured and books the
 * costs through the player manager.
 */
using HarborMaster.KPI;
using Dralavia;
using Dralavia.Utils;
using Dralavia.Xml;

public class CDestructionDescription
{
    public CResourceTable resourceCosts;
    public CResourceTable resourceReward;

    public CDestructionDescription()
    {

    }

    public CDestructionDescription(XmlNode _Node)
    {
        FromXmlNode(_Node);
    }

    void FromXmlNode(XmlNode _Node)
    {
        XmlAttributeCollection xmlAttributes = _Node.Attributes;
        XmlNode costsNode = _Node.ChildNodes.GetNamedItem("costs");
        if (costsNode != null)
        {
           resourceCosts = new CResourceTable(costsNode);
        }

        XmlNode rewardNode = _Node.ChildNodes.GetNamedItem("reward");
        if (rewardNode != null)
        {
            resourceReward = new CResourceTable(rewardNode);
        }
    }

    public CanDestructResultInfo CanDestruct()
    {
        return CanDestruct(true);
    }

    /// <summary>
    /// The result depends only on whether a costs table was parsed: NotSet without one, otherwise
    /// Success carrying the costs table.
    /// </summary>
    public CanDestructResultInfo CanDestruct(bool _includeEnergyTest)
    {
        if (resourceCosts == null)
        {
            return new CanDestructResultInfo(CanDestructResult.NotSet);
        }
        else
        {
            return new CanDestructResultInfo(CanDestructResult.Success, resourceCosts);
        }
    }

    public void GainResources( CResourceKPI _kpi )
    {
        // When no costs node was parsed, nothing is passed to the player manager.
        if (resourceCosts != null)
        {
            CPlayerManager.Instance.GainResources(resourceCosts, _kpi);
        }
    }
}
