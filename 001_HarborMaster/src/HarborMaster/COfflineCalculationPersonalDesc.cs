/*
 * Describes the resource reward one CEntityPersonal type earns during offline calculation, read
 * from an OfflineCalculation XML element, and turns an elapsed time into a randomized reward
 * table.
 */
using System;
using Dralavia.Xml;
using UnityEngine;

namespace HarborMaster
{
	public class COfflineCalculationPersonalDesc
	{
		public System.Type classType = null;
		public CResourceTable resourceReward = new CResourceTable();

		public COfflineCalculationPersonalDesc(Dralavia.Xml.XmlNode _Node)
		{
			FromXmlNode(_Node);
		}

		private void FromXmlNode(XmlNode _Node)
		{
			XmlAttributeCollection attributes = _Node.Attributes;
			XmlNode typeAttr = attributes.GetNamedItemSafe("type");
			string typeName = typeAttr.Text;
			classType = CEntityFactory.Instance.GetRegisteredType(typeName);
			if(classType == null)
			{
				throw new GameConfigException("Classtype: "+typeName+" in OfflineCalculation.xml is not registered !");
			}
			// The registered type must be CEntityPersonal itself or derive from it, otherwise
			// loading fails with GameConfigException.
			if(classType != typeof(CEntityPersonal) && classType.IsSubclassOf(typeof(CEntityPersonal)) == false)
			{
				throw new GameConfigException("Classtype: "+typeName+" in not of type CEntityPersonal !");
			}

			XmlNode rewardNode = _Node.ChildNodes.GetNamedItem("reward");
			// Without a reward child, the empty table from the field initializer stays, so
			// GetResourcesForTime returns an empty table.
			if(rewardNode!=null)
			{
				resourceReward = new CResourceTable(rewardNode);
			}
		}

		public CResourceTable GetResourcesForTime(int _time)
		{
			CResourceTable resourceTable = new CResourceTable();
			// Integer division means 300 seconds gives 5 random draws per resource row, while
			// anything under 60 gives 0 and adds no rows.
			int calcTimeMinutes = _time / 60;
			for(int i = 0; i < 22; ++i)
			{
				CResourceTable.CTableRow personalResource = resourceReward.GetRowByType((CRTypes.EResourceType)i);
				if((personalResource != null) && calcTimeMinutes > 0)
				{
					int summedRandomPerHour = 0;
					for(int hour = 0; hour < calcTimeMinutes; ++hour)
					{
						summedRandomPerHour += personalResource.amountRange.GetRandomValue();
					}

					// The sum of draws is scaled and floored, so five draws summing to 110 give
					// floor(5.5) = 5. Non-negative results, including 0, become rows.
					summedRandomPerHour = Mathf.FloorToInt((float)summedRandomPerHour * 0.05f);
					if(summedRandomPerHour >= 0)
					{
						resourceTable.AddRow(new CResourceTable.CTableRow(personalResource.resource, summedRandomPerHour));
					}
				}
			}
			return resourceTable;
		}
	}
}
