/*
 * Tests whether the main GUI currently shows a claim icon for the resource type in QueryType, and
 * fires the True execution output if it does or the False one if it does not. Initialize looks up
 * the two execution contacts once, and every Update reuses them.
 */
using Dralavia.Utils;
using Dralavia.VSL;
using Dralavia.Xml;
using System.Collections.Generic;


[VSLNode("Query Claim Icons", "Value Provider/")]
[NodeOutputContact("True", typeof(CExecContact))]
[NodeOutputContact("False", typeof(CExecContact))]
public class CQuestQueryClaimIcons : CVSLNode
{
    CRTypes.EResourceType m_QueryType; 
    CExecContact m_True;
    CExecContact m_False;

    public CRTypes.EResourceType QueryType { get{ return m_QueryType; } set { m_QueryType = value; } }

    public override void Initialize( int id, string name )
    {
        base.Initialize( id, name );
        m_True = GetOutput("True") as CExecContact;
        m_False = GetOutput("False") as CExecContact;
    }

    public override void Update()
    {
        base.Update();

        CClaimIcon2 icon = null;
        // The first icon whose item resource type matches is enough, so the loop stops there.
        foreach ( CClaimIcon2 claim_icon in CMainGUI.Instance.ClaimIcons )
        {
            if ( claim_icon.ItemData.resource.type == m_QueryType )
            {
                icon = claim_icon;
                break;
            }
        }

        if ( icon != null )
        {
            m_True.Execute();
        }
        else
        {
            m_False.Execute();
        }
    }

    public override void Serialize(Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);
        XmlHelper.AddAttribute( myNode, "queryType", m_QueryType.ToString( ) );
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        // queryType is stored by enum name, so the attribute text must match an EResourceType
        // member name.
        XmlHelper.ParseEnum<CRTypes.EResourceType>( myNode, "queryType", out m_QueryType );
    }
}
