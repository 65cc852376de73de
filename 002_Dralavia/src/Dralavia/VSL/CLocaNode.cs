using System.Reflection;
using Dralavia.Xml;

namespace Dralavia.VSL
{
	/// <summary>
	/// Outputs localised text. Usage: bind localization id to first node contact, set further contacts as paramters to the localisation.
	/// Id:{0} Param:{1}... Etc
	/// </summary>
	[VSLNode("Loca Node", "Localization/")]
	[ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
	[NodeInputContact("Loca Id", typeof(CIntContact))]
	[NodeOutputContact("Text", typeof(CStringContact))]
	public class CLocaNode : CVSLNode
	{
		//Current params used by the loca node to increase performance (avoid updating text unless params have been changed)
		//Also update if node is connected or disconnected
		private object[] m_Params = new object[0];
		//Localization id
		private int m_LocaId = -1;
		public CLocaNode()
		{
		}
		
		public override void Update()
		{
			base.Update();
			//Grab input
			CGenericNodeContactValue<int> locaIdContact = GetInput("Loca Id") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<string> outputText = GetOutput("Text") as CGenericNodeContactValue<string>;
			
			//Grab params
			object[] locaParams = new object[InputContacts.Count - 1];
			int i = 0;
			foreach(CNodeContact entry in InputContacts)
			{
				//Dont fetch locaid
				if(entry != locaIdContact)
				{
					CTypedNodeContact contact = entry as CTypedNodeContact;
					// Parameters follow input contact order, so reordering contacts changes the
					// placeholder each value fills.
					locaParams [i++] = contact.GetValueAsObject();
				}
			}
			
			//Update text if params are different, or id is different
			if(m_Params.Length != locaParams.Length || locaIdContact.Value != m_LocaId)
			{
				UpdateText(locaIdContact, outputText, locaParams);
			}
			else
			{
				for(i=0; i<m_Params.Length; i++)
				{
					// Values are compared with Equals, so a boxed int 3 matches another boxed int
					// 3.
					if(!m_Params[i].Equals(locaParams[i]))
					{
						UpdateText(locaIdContact, outputText, locaParams);
						break;
					}
				}
			}
			//Save current locaparams and id for next update loop
			m_Params = locaParams;
			m_LocaId = locaIdContact.Value;
		}
		private void UpdateText(CGenericNodeContactValue<int> locaId, CGenericNodeContactValue<string> text, object[] parameters)
		{
			//Return localised text with params as object array
			string locaText = string.Empty;
			
			// With only the id contact attached, the text is fetched without a parameter array.
			if(InputContacts.Count > 1)
			{
				locaText = CDralaviaLocaManager.GetInstance().Get(locaId.Value, parameters);
			}
			else
			{
				locaText = CDralaviaLocaManager.GetInstance().Get(locaId.Value);
			}
			
			if(text != null)
			{
				text.Value = locaText;
			}
		}
	}
}
