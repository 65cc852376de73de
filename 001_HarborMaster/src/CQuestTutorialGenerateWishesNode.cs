/*
 * On every Update, pushes a wish filter into the character wish manager. It either clears the
 * filter or restricts wishes to buildings or products, for guests or horses, using the id from the
 * WishId input. The filter choices are public fields, stored as XML attributes.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using RailWorld.VSL;
using RailWorld;


[NodeInputContact("WishId", typeof(CIntContact))]

[VSLNode("Generate Wishes", "Tutorial/")]
public class CQuestTutorialGenerateWishesNode : Dralavia.VSL.CVSLNode
{
    /// <summary>
    /// Each enum becomes a pair of booleans in the CheatWishData call, and exactly one boolean of
    /// each pair is true.
    /// </summary>
    public enum EFilterWishCharacter
    {
        GUESTS,
        HORSES,
    }

    public enum EFilterWishType
    {
        PRODUCT,
        BUILDING,
    }

    public EFilterWishCharacter m_filterCharacter;
    public EFilterWishType m_filterType;
    public bool m_bClearFilter;

    public override void Initialize(int id, string name)
    {
        base.Initialize(id, name);
    }

    public override void OnVSLStarted(bool _isNew)
    {
        base.OnVSLStarted(_isNew);

    }

    public override void OnFinished()
    {
        base.OnFinished();
    }

    
    public override void Update()
    {
        base.Update();

        CIntContact inputWishId = GetInput("WishId") as CIntContact;

        // Clearing passes every flag as false and the id as -1, ignoring the WishId input.
        if(m_bClearFilter)
        {
            CCharacterWishManager.Instance.CheatWishData(false, false, -1, false, false);
        }
        else
        {
            // The argument order is building, product, id, guests, horses; PRODUCT with HORSES and
            // id 7 gives (false, true, 7, false, true).
            CCharacterWishManager.Instance.CheatWishData(m_filterType == EFilterWishType.BUILDING, 
                                                         m_filterType == EFilterWishType.PRODUCT,
                                                         inputWishId.Value,
                                                         m_filterCharacter == EFilterWishCharacter.GUESTS,
                                                         m_filterCharacter == EFilterWishCharacter.HORSES);
        }
    }

    public override void Serialize(Dralavia.Xml.XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        {
            XmlHelper.AddAttribute(myNode, "char", m_filterCharacter.ToString());
            XmlHelper.AddAttribute(myNode, "type", m_filterType.ToString());
            XmlHelper.AddAttribute(myNode, "clear", m_bClearFilter.ToString());
        }
    }

    /// <summary>
    /// Reads back the three fields written by Serialize under the attribute names "char", "type"
    /// and "clear".
    /// </summary>
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        {
            XmlHelper.ParseEnum(myNode, "char", out m_filterCharacter);
            XmlHelper.ParseEnum(myNode, "type", out m_filterType);
            XmlHelper.ParseBool(myNode, "clear", out m_bClearFilter);
        }
    }
}
