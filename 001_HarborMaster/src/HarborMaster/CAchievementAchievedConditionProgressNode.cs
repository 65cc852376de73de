/*
 * Condition node that adds Progress, Max Progress and Is Percentage inputs and copies them into
 * the inherited condition after base.Update, marking it as progress-based.
 */
using UnityEngine;
using System;
using Dralavia.VSL;

namespace HarborMaster
{
	[NodeInputContact("Max Progress", typeof(CIntContact))]
    [NodeInputContact("Progress", typeof(CIntContact))]
    [VSLNode("Achievement Condition Progress", "Achievements/")]
    [NodeInputContact("Is Percentage", typeof(CBoolContact))]
    public class CAchievementAchievedConditionProgressNode : CAchievementAchievedConditionNode
    {
		public CAchievementAchievedConditionProgressNode()
		{
		}

		public override void Update()
		{
			base.Update();

			var progress = GetInput("Progress") as CGenericNodeContactValue<int>;
			var maxProgress = GetInput("Max Progress") as CGenericNodeContactValue<int>;
            var isPercentage = GetInput("Is Percentage") as CGenericNodeContactValue<bool>;

			m_Condition.HasProgress = true;
			m_Condition.CurProgress = progress.Value;
			m_Condition.MaxProgress = maxProgress.Value;
            m_Condition.IsPercentage = isPercentage.Value;
			// The latch runs again here because base.Update applied it before the new progress
			// values were written.
			m_Condition.ConditionCompleted = m_Condition.ConditionCompleted || m_Condition.IsDone;
        }
    }
}
