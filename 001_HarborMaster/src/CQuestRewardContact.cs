using Dralavia.VSL;
using Dralavia.Xml;
using Dralavia.Utils;

/// <summary>
/// Reward amount contact: Value is the base amount, widened by PercentageRandom and gated by
/// Chance.
/// </summary>
[ContactFactory("Quest Reward Contact")]
public class CQuestRewardContact : CGenericNodeContactValue<int>
{
    // How many resources to give
    // You can set a value where the respurce amount can be influenced by a random value
    // the percentage is a value between zero and one that will be the max/min range of the random value
    // so that a random percentage of +/- this value of a number will be calculated how much resources are given

    private CRTypes.EResourceType m_ResourceType;
    private float m_PercentageRandom = 0f;
    private float m_Chance = 1f;

    public float Chance { get { return m_Chance; } set { m_Chance = value; } }
    public float PercentageRandom { get { return m_PercentageRandom; } set { m_PercentageRandom = value; } }
    public CRTypes.EResourceType ResourceType { get { return m_ResourceType; } set { m_ResourceType = value; } }

    public override void Serialize( XmlNode myNode )
    {
        base.Serialize( myNode );
        XmlHelper.AddAttribute( myNode, "resourceType", m_ResourceType.ToString( ) );
        XmlHelper.AddAttribute(myNode, "percentageRandom", m_PercentageRandom.ToString());
        XmlHelper.AddAttribute(myNode, "chance", m_Chance.ToString());
    }

    public override void DeSerialize( XmlNode myNode)
    {
        base.DeSerialize( myNode );

        string value = string.Empty;
        if(XmlHelper.ParseString(myNode, "resourceType", out value))
        {
            m_ResourceType = EnumExtensions.CEnumExtensions.ToEnum<CRTypes.EResourceType>(value);
        }
        
        XmlHelper.ParseFloat(myNode, "percentageRandom", out m_PercentageRandom);

        if(!XmlHelper.ParseFloat(myNode, "chance", out m_Chance))
        {
            // A reward without a chance attribute always applies.
            m_Chance = 1f;
        }
    }

    public CResourceTable.CTableRow GetTableRow()
    {
        // Spread is truncated to an int; e.g. Value 10 and 0.25 give 2, so the range is 8 to 12;
        // small values can give no spread at all.
        int random = (int)(Value * m_PercentageRandom);
        IntRange r = new IntRange(Value - random, Value + random);
        CResourceTable.CTableRow row = new CResourceTable.CTableRow(m_ResourceType, r);
        row.chance = m_Chance;
        return row;
    }
}
