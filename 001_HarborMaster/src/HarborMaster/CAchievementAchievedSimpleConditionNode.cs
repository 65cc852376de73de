/*
 * Condition node with one bool input that sets IsDone directly and clears HasProgress; completion
 * is latched, so a condition that later turns false still counts as completed.
 */
using UnityEngine;
using Dralavia.VSL;

namespace HarborMaster
{
    [VSLNode("Achievement Condition", "Achievements/")]
    [NodeInputContact("Condition", typeof(CBoolContact))]
    public class CAchievementAchievedSimpleConditionNode : CAchievementAchievedConditionNode
    {
        public CAchievementAchievedSimpleConditionNode()
        {
        }

        public override void Update()
        {
            base.Update();

            var input = GetInput("Condition") as CGenericNodeContactValue<bool>;

            m_Condition.HasProgress = false;
            m_Condition.IsDone = input.Value;
            m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;
		}

    }
}
