/*
 * Visual scripting node that holds a SpriteId and exposes it through its "Sprite" output contact.
 * Serialize writes the id as a "spriteid" attribute and DeSerialize reads it back, using an empty
 * id when it is missing. Initialize, Update and DeSerialize each copy the id into the output
 * contact, so the contact matches the field after any of them runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Dralavia.VSL;
using Dralavia.Xml;
using System.Reflection;


/// <summary>
/// This class implements a node providing a sprite id.
/// </summary>
[VSLNode("ImageNode", "Sprites/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
[NodeOutputContact("Sprite", typeof(CImageContact))]
[Obfuscation(ApplyToMembers=false,Feature="renaming")]
public class CImageNode : CVSLNode
{
	/// <summary>
	/// Starts as an empty id until DeSerialize or an outside assignment changes it.
	/// </summary>
	public SpriteId		m_SpriteIdentifier = new SpriteId(string.Empty);

    public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        base.Serialize(myNode, serializedContacts, useReflection);

        XmlAttribute texAttr = new XmlAttribute(myNode);
        texAttr.Name = "spriteid";
        texAttr.InnerText = m_SpriteIdentifier.ToString();
		CDralaviaDebug.Log("WriteSpriteId: "+m_SpriteIdentifier.ToString());
        myNode.AddAttribute(texAttr);
    }
	
	public override void Initialize (int id, string name)
	{
		base.Initialize(id,name);
		// The as cast yields null when the output is missing or of another contact type, and then
		// the copy is skipped.
		CImageContact image = GetOutput("Sprite") as CImageContact;
		if(image != null)
		{
			image.Value = m_SpriteIdentifier;
		}
	}
	
	public override void Update ()
	{
		base.Update();
		CImageContact image = GetOutput("Sprite") as CImageContact;
		if(image != null)
		{
			image.Value = m_SpriteIdentifier;
		}
	}
	
    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);

        string sprite;
        if (XmlHelper.ParseString(myNode, "spriteid", out sprite))   
        {
			m_SpriteIdentifier = new SpriteId(sprite);
			
        }
        else
        {
            // A missing attribute resets the id to empty rather than keeping the previous value.
            m_SpriteIdentifier = new SpriteId(string.Empty);
        }
		
		CImageContact image = GetOutput("Sprite") as CImageContact;
		if(image != null)
		{
			image.Value = m_SpriteIdentifier;
		}
    }
}
