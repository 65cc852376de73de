/*
 * Defines quest-related nodes for the VSL node graph. The counter node counts its own triggers and
 * persists the count in savegames. The quest-completed and item-provider nodes query CQuestManager
 * and the inventory on each Update and write the answers to output contacts. The news-dialog node
 * turns its input contact values into a CNewsData and shows it through CNewsManager, and the
 * node-specific ids are saved as XML attributes after the base node data.
 */
using Dralavia.VSL;
using Dralavia.Xml;

namespace HarborMaster
{
	public class CQuestGenericCounterNode : CBooleanTriggerNode
	{
		private int m_Count;

		public CQuestGenericCounterNode()
		{
		}

		public int Count {
			get { return m_Count; }
			set { m_Count = value; }
		}

		protected override void OnTrigger()
		{
			// The count is incremented before the base trigger runs, so anything reacting to the
			// trigger already sees the new count.
			m_Count++;
			base.OnTrigger();
		}

		/// <summary>
		/// Marks the node for savegame serialization, and its count is stored under the key "c".
		/// </summary>
		public override bool IsPersistent
		{
			get{return true;}
		}

		public override void SerializeToSavegame(IVSLSerializable serialized)
		{
			serialized.Set("c", m_Count);
		}

		public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
		{
			m_Count = serialized.GetInt("c");
		}
	}

	[VSLNodeAttribute("Is Quest Completed", "Quest/")]
	[NodeOutputContactAttribute("Completed", typeof(CBoolContact))]
	public class CQuestIsQuestCompletedNode : CVSLNode
	{
		private int m_QuestId;

		public int QuestId
		{
			get { return m_QuestId; }
			set { m_QuestId = value; }
		}

		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);
		}
		
		public override void Update()
		{
			// The value is re-queried on every Update, so the Completed output follows changes in
			// quest state.
			base.Update();
			var o = GetOutput("Completed") as CGenericNodeContactValue<bool>;
			o.Value = CQuestManager.Instance.IsQuestCompleted(m_QuestId);
		}

		public override void Serialize(XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "questId", m_QuestId.ToString());
		}
		
		public override void DeSerialize(XmlNode myNode)
		{
			// Mirrors Serialize: base node data first, then the questId attribute.
			base.DeSerialize(myNode);
			XmlHelper.ParseInt(myNode, "questId", out m_QuestId);
		}
	}

	[VSLNodeAttribute("Item Provider", "Value Provider/")]
	[NodeOutputContactAttribute("Has Item", typeof(CBoolContact))]
	[NodeOutputContactAttribute("Count", typeof(CIntContact))]
	public class CQuestItemProviderNode : CVSLNode
	{
		private int m_ItemId;

		public int ItemId
		{
			get { return m_ItemId; }
			set { m_ItemId = value; }
		}

		public override void Update()
		{
			base.Update();
			var o = GetOutput("Has Item") as CGenericNodeContactValue<bool>;
			// Either output contact may be absent on an instance, so each one is written only if
			// it resolves.
			if (o != null)
			{
                o.Value = CInventoryManager.Instance.Inventory.HasItem(m_ItemId);
			}

			var oCount = GetOutput("Count") as CGenericNodeContactValue<int>;
			if (oCount != null)
			{
                oCount.Value = CInventoryManager.Instance.Inventory.GetItemCount(m_ItemId);
			}
		}

		public override void Serialize(XmlNode myNode, System.Collections.Generic.Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			XmlHelper.AddAttribute(myNode, "itemId", m_ItemId.ToString());
		}
		
		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);
			XmlHelper.ParseInt(myNode, "itemId", out m_ItemId);
		}
	}


	[VSLNodeAttribute("News Dialog", "Tutorial/")]
	public class CQuestNewsDialogNode : CVSLNode
	{
		/// <summary>
		/// Each field is tied to the input contact named in its attribute, and Update reads their
		/// Value properties.
		/// </summary>
		[NodeInputContactField("IconURL")]
		private CStringContact m_InputIconURL;
		
		[NodeInputContactField("ImageURL")]
		private CStringContact m_InputPictureURL;

		[NodeInputContactField("Topic")]
		private CIntContact m_InputTopicLocaId;

		[NodeInputContactField("Message")]
		private CIntContact m_InputMessageLocaId;

		[NodeInputContactField("Tag")]
		private CStringContact m_InputTag;

		[NodeInputContactField("NewsType")]
		private CNewsTypeContact m_InputNewsType;

		[NodeInputContactField("NewsConfirmAction")]
		private CNewsConfirmActionContact m_InputNewsConfirmAction;

		[NodeInputContactField("NewsFrequency")]
		private CNewsFrequencyContact m_InputNewsFrequency;

		[NodeInputContactField("DialogScene")]
		private CStringContact m_InputDialogScene;

		[NodeInputContactField("BGColor")]
		private CStringContact m_InputBGColor;

		public CQuestNewsDialogNode()
		{
		}

		public override void OnVSLStarted(bool _isNew)
		{
			base.OnVSLStarted(_isNew);
		}

		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);
			m_InputDialogScene.DefaultValue = "TeaserDialog";
		}

		public override void Update()
		{
			// Every call builds a new CNewsData with id -1 and a Begin/End span covering the whole
			// int range, then passes it to ShowNewsPopup.
			base.Update();
			CNewsData newsData = new CNewsData(-1);
			newsData.Begin = int.MinValue;
			newsData.End = int.MaxValue;
			// An empty URL leaves the icon untouched, and a non-empty one is a relative path
			// prefixed with CRGlobals.IMAGES_BASE_URL.
			if (!string.IsNullOrEmpty(m_InputIconURL.Value))
			{
				newsData.Icon.PictureUrl = CRGlobals.IMAGES_BASE_URL + m_InputIconURL.Value;
			}

			if (!string.IsNullOrEmpty(m_InputPictureURL.Value))
			{
				newsData.Picture.PictureUrl = CRGlobals.IMAGES_BASE_URL + m_InputPictureURL.Value;
			}
			// The Topic and Message inputs hold localization ids, which are resolved to text
			// through CDralaviaLocaManager.
			newsData.Topic = CDralaviaLocaManager.GetInstance().Get(m_InputTopicLocaId.Value);
			newsData.Message = CDralaviaLocaManager.GetInstance().Get(m_InputMessageLocaId.Value);
			newsData.InternalTag = m_InputTag.Value;
			newsData.Frequency = m_InputNewsFrequency.Value;
			newsData.NewsType = m_InputNewsType.Value;
			newsData.ConfirmAction = m_InputNewsConfirmAction.Value;
			// BGColor is an HTML color string, and the parsed result is cast to UnityEngine.Color.
			newsData.BackgroundColor = (UnityEngine.Color)CMiscUtils.ParseHTMLColor(m_InputBGColor.Value);
			newsData.DialogScene = m_InputDialogScene.Value;
			CNewsManager.Instance.ShowNewsPopup(newsData);
		}
	}
}
