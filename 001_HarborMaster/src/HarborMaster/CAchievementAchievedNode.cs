/*
 * Achievement node that reads its title and description loca ids, image and reward from named
 * inputs and collects every connected achievement condition. It is neither a trigger node nor
 * given an output execution contact. Inputs are re-sorted by name after each add or remove, so
 * their order, and with it the order GetConditions returns, stays the same however the contacts
 * were attached.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Dralavia.VSL;

namespace HarborMaster
{
    [NodeInputContact("Image", typeof(CImageContact))]
    [NodeInputContact("Reward", typeof(CResourceContact))]
		[NodeInputContact("DescriptionLocaId", typeof(CIntContact))]
	[VSLNode("Achievement Achieved", "Achievements/", IsTriggerNode = false, CreateOutputExecutionNode = false)]
		[NodeInputContact("TitleLocaId", typeof(CIntContact))]
	public class CAchievementAchievedNode : CVSLNode
	{
		#region Methods
        /// <summary>
        /// Falls back to 0 when no int input named TitleLocaId exists; DescriptionLocaId does the
        /// same, and SpriteId and Reward return null in that case.
        /// </summary>
        public int TitleLocaId
		{
            get
            {
                var valueContact = GetInput("TitleLocaId") as CGenericNodeContactValue<int>;
                if (valueContact != null)
                {
                    return valueContact.Value;
                }

                return 0;
            }
		}

        public int DescriptionLocaId
		{
            get
            {
                var valueContact = GetInput("DescriptionLocaId") as CGenericNodeContactValue<int>;
                if (valueContact != null)
                {
                    return valueContact.Value;
                }
                return 0;
            }

		}

        public SpriteId SpriteId
		{
            get
            {
                var valueContact = GetInput("Image") as CImageContact;
                if (valueContact != null)
                {
                    return valueContact.Value;
                }
                return null;
            }
		}

        public CResourceTable Reward
		{
            get
            {
                var valueContact = GetInput("Reward") as CGenericNodeContactValue<CResourceTable>;
                if (valueContact != null)
                {
                    return valueContact.Value;
                }
                return null;
            }
		}

        public override bool AddContact(CNodeContact contact)
        {
            var ret = base.AddContact(contact);
            SortInputContacts();
            return ret;
        }

        public override bool RemoveContact(CNodeContact input)
        {
            var ret = base.RemoveContact(input);
            SortInputContacts();
            return ret;
        }

        /// <summary>
        /// string.CompareTo orders names culture-aware, e.g. "Condition 2", "Reward", "Condition 1"
        /// become "Condition 1", "Condition 2", "Reward".
        /// </summary>
        private void SortInputContacts()
        {
            // We need constant order here
            m_Inputs.Sort(delegate(CNodeContact a, CNodeContact b)
                          {
                        return a.Name.CompareTo(b.Name);
                    });
        }

        /// <summary>
        /// Returns conditions in sorted input order, skipping inputs of other types and condition
        /// inputs whose value is null; the list is empty when none qualify.
        /// </summary>
        public List<CAchievementCondition> GetConditions()
        {
            List<CAchievementCondition> conditions = new List<CAchievementCondition>();
            foreach (var input in this.InputContacts)
            {
                var condition = input as CGenericNodeContactValue<CAchievementCondition>;
                if (condition != null && condition.Value != null)
                {
                    conditions.Add(condition.Value);
                }
            }

            return conditions;
		}
#endregion Methods
	}
}
