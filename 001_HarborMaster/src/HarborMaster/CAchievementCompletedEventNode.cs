/*
 * Turns an achievement completion into a trigger for a VSL graph. Initialize subscribes the node
 * to the achievement manager's completion event, and OnFinished unsubscribes it, so the node
 * reacts only between those two calls. Every completion, whichever achievement it is, asks the
 * parent container to update this node.
 */
using UnityEngine;
using Dralavia.VSL;

namespace HarborMaster
{
    //============================================================
    /// \brief	Signals a completed achievement.
    //============================================================
    [VSLNode("Achievement Completed", "Events/", IsTriggerNode = true)]
    public class CAchievementCompletedEventNode : CVSLNode
    {
		public CAchievementCompletedEventNode() : base()
		{

		}

        //==========================================================
        //==========================================================
        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

			// CAchievementManager.Instance must already exist when the node is initialized; a null
			// instance makes this line throw NullReferenceException.
			CAchievementManager.Instance.OnAchievementCompleted += OnAchievementCompleted;
        }

        //==========================================================
        //==========================================================
        public override void OnFinished()
        {
            base.OnFinished();

			CAchievementManager.Instance.OnAchievementCompleted -= OnAchievementCompleted;
        }

		//==========================================================
		//==========================================================
		private void OnAchievementCompleted( CAchievement anAchievement )
		{			
			// The completed achievement is not passed on, so the graph only learns that some
			// achievement finished.
			ParentContainer.NotifyNodeNeedsUpdate( this );
		}
    }
}
