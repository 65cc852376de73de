/*
 * Quest state node in the visual scripting graph: it combines its state input contacts into one
 * reached flag and exposes quest text, images and per-input progress for display. Update treats
 * the state as reached only when every CStateInputContact is completed, or when
 * OverrideQuestCompleted is set. It writes that flag to the StateReached output and fires
 * OnStateReached the first time it becomes true. The input list is re-sorted by name after
 * initialization and after every add or remove, and the display getters return arrays that line up
 * index for index. Sticky inputs are latched on completion and saved to the savegame by name,
 * while the loca ids, quest giver and category go to the node's XML.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Dralavia.VSL;
using Dralavia.Xml;



using HarborMaster;

[VSLNode( "State", "Quest/" ), NodeOutputContact( "StateReached", typeof( CBoolContact ) ), NodeOutputContact( "OnStateReached", typeof( CExecContact ) )]
public class CQuestStateNode : CVSLNode
{
	/// <summary>
	/// -1 means there is no finished-description id; Serialize then leaves the descFinLocaId
	/// attribute out.
	/// </summary>
	int questDescriptionFinishedLocaId = -1;

	public CQuestStateNode()
		:base()
	{
		QuestGiver = CRTypes.EQuestGiver.NONE;
	}

	public override void Initialize( int id, string name )
	{
		base.Initialize( id, name );

		// Sorting after the base has set up its contacts puts m_Inputs in name order before Update
		// or the savegame methods walk it.
		SortInputContacts();
	}

	public override bool HasSavegameSerialization
	{
		get
		{
			return true;
		}
	}

	public override void SerializeToSavegame(Dralavia.VSL.IVSLSerializable serialized)
	{
		base.SerializeToSavegame(serialized);

		// Only sticky inputs that are completed are written, each keyed by its contact name with
		// the value true; other inputs leave no key.
		foreach( CNodeContact input in m_Inputs )
		{
			CStateInputContact stateInp = input as CStateInputContact;
			if( stateInp != null && stateInp.StayCompleted )
			{
				if( stateInp.IsCompleted() )
				{
					string name = stateInp.Name;

					serialized.Set(name, true);
				}
			}
		}
	}

	public override void DeSerializeFromSaveGame(Dralavia.VSL.IVSLSerializable serialized)
	{
		base.DeSerializeFromSaveGame(serialized);

		foreach( CNodeContact input in m_Inputs )
		{
			CStateInputContact stateInp = input as CStateInputContact;
			if( stateInp != null && stateInp.StayCompleted )
			{
				string name = stateInp.Name;

				// A missing key leaves the input untouched, so only inputs saved as completed get
				// an override restored.
				if(serialized.HasValue(name))
				{
					stateInp.SetCompletedOverride(serialized.GetBool(name));
				}
			}
		}
		// Asks the container to update this node so StateReached and OnStateReached reflect the
		// restored inputs.
		m_NodeContainer.NotifyNodeNeedsUpdate( this );
	}

	private void SortInputContacts()
	{
		// Sorts in place with string.CompareTo on Name, so inputs added as "B" then "A" end up
		// ordered "A", "B".
		base.m_Inputs.Sort( (a,b) => { return a.Name.CompareTo(b.Name); } );
	}


	/// <summary>
	/// Set to true the first time Update sees the state reached and never cleared in this class, so
	/// OnStateReached fires at most once per node instance.
	/// </summary>
	private bool m_bStateReached = false;
	private bool m_bOverrideQuestCompleted = false;
	/// <summary>
	/// Forces the state to count as reached in Update and in GetInputStates; setting it requests a
	/// node update so the outputs change without waiting for an input to change.
	/// </summary>
	public bool OverrideQuestCompleted
	{
		get
		{
			return m_bOverrideQuestCompleted;
		}
		set
		{
			m_bOverrideQuestCompleted = value;
			m_NodeContainer.NotifyNodeNeedsUpdate( this );
		}
	}

	private int questTitleLocaId;      public int QuestTitleLocaId { get { return questTitleLocaId;       } set { questTitleLocaId = value;       } }
    public string Title
    {
        get
        {
            // Prefers a string value from an input named "Title"; if there is no such input, or it
            // is not a string value contact, it falls back to the localized text for
            // questTitleLocaId.
            CGenericNodeContactValue<string> title = GetInput("Title") as CGenericNodeContactValue<string>;
            if( title != null )
                return title.Value;
            else
                return CDralaviaLocaManager.GetInstance().Get( questTitleLocaId );
        }
    }

	private int questDescriptionLocaId;    public int QuestDescriptionLocaId    { get { return questDescriptionLocaId;     } set { questDescriptionLocaId = value;     } }
	public string Description
	{
		get 
		{
			CGenericNodeContactValue<string> description = GetInput("Description") as CGenericNodeContactValue<string>;
			if( description != null )
				return description.Value;
			else
				return CDralaviaLocaManager.GetInstance().Get( questDescriptionLocaId );
		}
	}

	public int QuestDescriptionFinishedLocaId { get { return questDescriptionFinishedLocaId; } set { questDescriptionFinishedLocaId = value; } }
    public string DescriptionFinished
    {
        get
        {
            // Same fallback as Title and Description, using questDescriptionFinishedLocaId, which
            // stays -1 unless it is set or read from XML.
            CGenericNodeContactValue<string> description = GetInput("DescriptionFinished") as CGenericNodeContactValue<string>;
            if( description != null )
                return description.Value;
            else
                return CDralaviaLocaManager.GetInstance().Get( questDescriptionFinishedLocaId );
        }
    }

    public CRTypes.EQuestGiver QuestGiver { get; set; }
    public CRTypes.EQuestCategory QuestCategory { get; set; }

	public override bool AddContact( CNodeContact contact )
	{
		// Re-sorts after every change so a newly added input takes its name-ordered place rather
		// than staying at the end.
		bool result = base.AddContact( contact );
		SortInputContacts();
		return result;
	}

	public override bool RemoveContact( CNodeContact input )
	{
		bool result = base.RemoveContact( input );
		SortInputContacts();
		return result;
	}

	public override void Update()
	{
		base.Update();

		CGenericNodeContactValue<bool> stateReached = GetOutput( "StateReached" ) as CGenericNodeContactValue<bool>;

		// Starts true and is cleared by any incomplete state input, so a node with no state inputs
		// counts as reached on its first Update. Example: A complete, B incomplete, C complete and
		// sticky gives false, with C still latched.
		bool stateValue = true;
		foreach( CNodeContact input in m_Inputs )
		{
			CStateInputContact inputReached = input as CStateInputContact;
			if( inputReached != null )
			{
				if( inputReached.IsCompleted() )
				{
					if( inputReached.StayCompleted )
					{
						// Applies the completed override the first time a sticky input is seen
						// completed; DeSerializeFromSaveGame uses the same call to restore it.
						inputReached.SetCompletedOverride(true);
					}
				}
				else
				{
					stateValue = false;
					// Keeps scanning past an incomplete input so sticky inputs after it are still
					// latched during this update.
					continue;
				}
			}
		}

		if( m_bOverrideQuestCompleted )
			stateValue = true;

		if( stateReached != null )
			stateReached.Value = stateValue;

		// Only the first change to true fires the exec output; later updates do not fire it again,
		// even if the state drops to false and returns.
		if( stateValue == true && m_bStateReached == false )
		{
			m_bStateReached = true;
			CExecContact OnStateReached = GetOutput( "OnStateReached" ) as CExecContact;

			if( OnStateReached != null )
			{
				OnStateReached.Execute();
			}
		}
	}

    public int GetImageCount()
    {
        // Counts every image contact regardless of name; GetImages and GetTipImages size their
        // arrays with this total.
        int result = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CImageContact image = contact as CImageContact;
            if( image != null )
                ++result;
        }
        return result;
    }

    public int GetInputCount()
    {
        int result = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CStateInputContact input = contact as CStateInputContact;
            if( input != null && input.IsHidden == false )
                ++result;
        }
        return result;
    }

    public bool[] GetInputStates()
    {
        // The state, text, tip, progress and percentage getters all keep visible state inputs in
        // the same iteration order, so index i refers to the same input in each array.
        bool[] result = new bool[GetInputCount()];
        int index = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CStateInputContact input = contact as CStateInputContact;
            if( input != null && input.IsHidden == false )
            {
                // When the quest is forced complete, every visible input is reported as done.
                result[index] = ( input.IsCompleted() || OverrideQuestCompleted );
                ++index;
            }
        }
        return result;
    }

    public Sprite[] GetImages()
    {
        int imageCount = GetImageCount();
        // Sized for all image contacts but filled only for names starting with "Image", so with
        // two Image contacts and one TipImage contact the array has length 3 and its last slot
        // stays null.
        Sprite[] result = new Sprite[imageCount];
        int index = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CImageContact image = contact as CImageContact;
            if( image != null && image.Name.StartsWith("Image") )
            {
                result[index] = image.Value.GetSprite( this );
                ++index;
            }
        }
        return result;
    }

    public Sprite[] GetTipImages()
    {
        int imageCount = GetImageCount();
        // Uses the same sizing as GetImages; only "TipImage" contacts are filled, starting at
        // index 0, and the remaining slots stay null.
        Sprite[] result = new Sprite[imageCount];
        int index = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CImageContact image = contact as CImageContact;
            if( image != null && image.Name.StartsWith("TipImage") )
            {
                result[index] = image.Value.GetSprite( this );
                ++index;
            }
        }
        return result;
    }

    public string[] GetInputTexts()
    {
        string[] result = new string[GetInputCount()];
        int index = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CStateInputContact input = contact as CStateInputContact;
            if( input != null && input.IsHidden == false )
            {
                result[index] = input.GetFormattedText();
                ++index;
            }
        }
        return result;
    }

    public string[] GetTipTexts()
    {
        string[] result = new string[GetInputCount()];
        int index = 0;
        foreach( CNodeContact contact in InputContacts )
        {
            CStateInputContact input = contact as CStateInputContact;
            if( input != null && input.IsHidden == false )
            {
                result[index] = input.GetTipText();
                ++index;
            }
        }
        return result;
    }

	public string[] GetInputProgressTexts()
	{
		string[] result = new string[GetInputCount()];
		int index = 0;
		foreach( CNodeContact contact in InputContacts )
		{
			CStateInputContact input = contact as CStateInputContact;
			if( input != null && input.IsHidden == false )
			{
				result[index] = input.GetFormattedProgress();
				++index;
			}
		}
		return result;
	}

	public float[] GetInputProgressPercentages()
	{
		float[] result = new float[GetInputCount()];
		int index = 0;
		foreach( CNodeContact contact in InputContacts )
		{
			CStateInputContact input = contact as CStateInputContact;
			if( input != null && input.IsHidden == false )
			{
				result[index] = input.GetProgressPercentage();
				++index;
			}
		}
		return result;
	}

	public override void Serialize( Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact,XmlElement> serializedContacts, bool useReflection )
	{
		base.Serialize( myNode, serializedContacts, useReflection );

		// Attributes are written as integer strings; DeSerialize reads them back under the same
		// names.
		XmlNode attrib = new XmlAttribute( myNode );
		attrib.Name = "descLocaId";
		attrib.InnerText = questDescriptionLocaId.ToString();
		myNode.AddAttribute( attrib );

		// Skipped while the id is -1, so loading keeps the default when the attribute is absent.
		if( questDescriptionFinishedLocaId != -1 )
		{
			attrib = new XmlAttribute( myNode );
			attrib.Name = "descFinLocaId";
			attrib.InnerText = questDescriptionFinishedLocaId.ToString();
			myNode.AddAttribute( attrib );
		}

		attrib = new XmlAttribute( myNode );
		attrib.Name = "titleLocaId";
		attrib.InnerText = questTitleLocaId.ToString();
		myNode.AddAttribute( attrib );

		attrib = new XmlAttribute( myNode );
		attrib.Name = "questGiver";
		// Enums are stored as their int value, so reordering the enum members changes what saved
		// graphs load as.
		attrib.InnerText = ((int)QuestGiver).ToString();
		myNode.AddAttribute( attrib );

		attrib = new XmlAttribute(myNode);
		attrib.Name = "questCateg";
		attrib.InnerText = ((int)QuestCategory).ToString();
		myNode.AddAttribute( attrib );
	}

	public override void DeSerialize( Dralavia.Xml.XmlNode myNode )
	{
		base.DeSerialize( myNode );

		int descLocaId;
		// Each loca id keeps its current value when its attribute is missing or does not parse.
		if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "descLocaId", out descLocaId ) == true )
			questDescriptionLocaId = descLocaId;

		int descFinLocaId;
		if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "descFinLocaId", out descFinLocaId ) == true )
			questDescriptionFinishedLocaId = descFinLocaId;

		int titleLocaId;
		if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "titleLocaId", out titleLocaId ) == true )
			questTitleLocaId = titleLocaId;

		int questGiver = 0;
		if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "questGiver", out questGiver ) == true )
		{
			QuestGiver = (CRTypes.EQuestGiver)questGiver;
		}
		else
		{
			// Unlike the loca ids, a missing giver or category resets to NONE or DEFAULT rather
			// than keeping the current value.
			QuestGiver = CRTypes.EQuestGiver.NONE;
		}


		int questCateg = 0;
		if( Dralavia.Xml.XmlHelper.ParseInt( myNode, "questCateg", out questCateg ) == true )
		{
			QuestCategory = (CRTypes.EQuestCategory)questCateg;
		}
		else
		{
			QuestCategory = CRTypes.EQuestCategory.DEFAULT;
		}
	}
}
