/*
 * Base VSL node that owns one achievement condition object and, on every Update, refreshes its
 * formatted text and sprite from the node, latches its completion flag and publishes it on the
 * "Achievement Condition" output. Subclasses set the done or progress state after calling
 * base.Update. The text loca id travels in the graph XML as the "textLocaId" attribute. The
 * latched completion flag goes into savegames under "t", so a condition completed once stays
 * completed across loads.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;

namespace HarborMaster
{
	[NodeOutputContact("Achievement Condition", typeof(CAchievementConditionContact))]
	public class CAchievementAchievedConditionNode : CVSLNode
	{
		#region Fields
		[NodeInputContactField("Image")]
		protected CImageContact m_InputImage;

		int m_TextLocaId;

		protected CAchievementCondition m_Condition = new CAchievementCondition();
		#endregion Fields

		#region Methods
		public int TextLocaId
		{
			get { return m_TextLocaId; }
			set { m_TextLocaId = value; }
		}

		public string GetFormattedText()
		{
			// The text is looked up by loca id and then run through the node string formatter with
			// this node as context.
			string orgString = CDralaviaLocaManager.GetInstance().Get(TextLocaId);
			return CNodeStringFormatter.GetFormattedText(orgString, this);
		}

		public override void Update()
		{
			base.Update();
			m_Condition.FormattedText = GetFormattedText();
			m_Condition.SpriteId = m_InputImage.Value;

			// Completion is latched: once true it stays true, even if IsDone later turns false.
			m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;

			var output = GetOutput("Achievement Condition") as CGenericNodeContactValue<CAchievementCondition>;
			output.Value = m_Condition;
		}

		public override void Serialize(XmlNode myNode, 
			Dictionary<CNodeContact, XmlElement> serializedContacts, 
			bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);

			var xmlTextLocaId = new XmlAttribute(myNode);
			xmlTextLocaId.Name = "textLocaId";
			xmlTextLocaId.InnerText = TextLocaId.ToString();
			myNode.AddAttribute(xmlTextLocaId);
		}

		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			int i;
			// A missing or unparsable attribute leaves TextLocaId at its current value.
			if (XmlHelper.ParseInt(myNode, "textLocaId", out i))
			{
				TextLocaId = i;
			}
		}

		public override bool HasSavegameSerialization
		{
			get { return true; }
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			base.DeSerializeFromSaveGame(serialized);

			m_Condition.ConditionCompleted = serialized.GetBool("t");
		}

		public override void SerializeToSavegame(IVSLSerializable serialized)
		{
			base.SerializeToSavegame(serialized);

			serialized.Set("t", m_Condition.ConditionCompleted);
		}
#endregion Methods
	}
}
