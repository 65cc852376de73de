using UnityEngine;
using Dralavia.VSL;
using Dralavia.Xml;

namespace HarborMaster
{
	//============================================================
	// <T>Represents an achievement condition that can manage progress (x of y), check condition or hide it.</T>
	//============================================================
	public class CAchievementCondition
	{
		private bool m_HasProgress = false;          // Shows, if this condition has an explicit progress or, if not, if the condition has been fulfilled.
		private int m_CurProgress = 0;               // The current progress
		private int m_MaxProgress = 0;               // The maximum progress
		private bool m_IsPercentage = false;         // Shows, if this condition shows a progress in percent only
		private bool m_ConditionCompleted = false;   // Shows, if the achievement is in a completed state

		private bool m_IsDone = false;               // Shows, if the this condition is done. For condition badges, this shows if the badge has been assigned if it has been fulfilled.
		private string m_FormattedText;    // The formatted text for this condition 
		private SpriteId m_SpriteId = new SpriteId(string.Empty);      // The sprite id to be displayed for this condition
		//==========================================================
		/// <summary> Returns true, if this condition has an explicit progress or, if not, if the condition has been fulfilled. </summary>
		//==========================================================
		public bool HasProgress
		{
			get { return m_HasProgress;}
			set { m_HasProgress = value;}
		}
		
		//==========================================================
		/// <summary> The current progress (x of y view) </summary>
		//==========================================================
		public int CurProgress
		{
			get { return m_CurProgress;}
			set { m_CurProgress = value; }
		}

		//==========================================================
		/// <summary> The maximum progress (x of y view) </summary>
		//==========================================================
		public int MaxProgress
		{
			get { return m_MaxProgress; }
			set { m_MaxProgress = value; }
		}

		//==========================================================
		/// <summary> shows, if this condition shows a progress in percent only </summary>
		//==========================================================
		public bool IsPercentage
		{
			get { return m_IsPercentage; }
			set { m_IsPercentage = value; }
		}

		//==========================================================
		/// <summary> Returns the progress in percent. </summary>
		//==========================================================
		public float Percentage
		{
			get
			{
				// Guards the divide: with no maximum set the percentage is 0 rather than a
				// division by zero. Clamp01 caps overshoot, e.g. 30 of 25 gives 1.0, and a
				// negative ratio gives 0.
				if( m_MaxProgress != 0)
				{
					return Mathf.Clamp01((float)m_CurProgress / m_MaxProgress);
				}
				return 0.0f;
			}
		}

		//==========================================================
		/// <summary> shows, if the achievement is in a completed state. </summary>
		//==========================================================
		public bool ConditionCompleted
		{
			get { return m_ConditionCompleted;}
			set { m_ConditionCompleted = value; }
		}

		//==========================================================
		/// <summary> Returns if the this condition is done.(7/25 erfolgreich abgeschlossen) For condition badges, this shows if the badge has been assigned after it has been fulfilled. </summary>
		//==========================================================
		public bool IsDone
		{
			get
			{
				// With explicit progress, done is derived from the counters and the stored flag is
				// ignored. So setting IsDone only has an effect while HasProgress is false.
				if( m_HasProgress )
				{
					// A maximum of 0 counts as done as soon as the current progress is 0 or more.
					return m_CurProgress >= m_MaxProgress;
				} 
				else
				{
					return m_IsDone;
				}
			}
			set { m_IsDone = value; }
		}

		//==========================================================
		/// <summary> The formatted text for this condition </summary>
		//==========================================================
		public string FormattedText
		{
			get { return m_FormattedText; }
			set { m_FormattedText = value; }
		}

		//==========================================================
		/// <summary> The sprite id to be displayed for this condition </summary>
		//==========================================================
		public SpriteId SpriteId
		{
			get { return m_SpriteId; }
			// Null is replaced by an empty SpriteId, so readers of SpriteId never get null.
			set
			{
				m_SpriteId = value; 
				if( m_SpriteId == null ) m_SpriteId = new SpriteId(string.Empty); 
			}
		}
    }
}
