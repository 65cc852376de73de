/*
 * Visual-scripting node that reports the time elapsed since a stored start time, both as total
 * seconds and through days, hours, minutes and seconds outputs. Each Update reads the Start and
 * Reset inputs, adjusts the start time and then writes every connected output. The start time is
 * the only value saved to and restored from the savegame.
 */
using Dralavia.VSL;

public class CQuestLongTimerNode : CVSLNode
{
	bool m_Reset = false;
	bool m_Start = false;
	/// <summary>
	/// Invalid means no start time yet; Update replaces it with the current time.
	/// </summary>
	SDateTime m_StartTime = SDateTime.Invalid;
	
	public override void Update()
	{
		base.Update();
		
		CGenericNodeContactValue<bool> inStart = GetInput("Start") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<bool> inReset = GetInput("Reset") as CGenericNodeContactValue<bool>;
		CGenericNodeContactValue<int> outTotalSeconds = GetOutput("Total Seconds") as CGenericNodeContactValue<int>;
		CGenericNodeContactValue<int> outDays = GetOutput("Days") as CGenericNodeContactValue<int>;
		CGenericNodeContactValue<int> outHours = GetOutput("Hours") as CGenericNodeContactValue<int>;
		CGenericNodeContactValue<int> outMinutes = GetOutput("Minutes") as CGenericNodeContactValue<int>;
		CGenericNodeContactValue<int> outSeconds = GetOutput("Seconds") as CGenericNodeContactValue<int>;
		
		// Unless a start time was restored from the savegame, the timer starts on the node's first
		// update instead of waiting for a Start signal.
		if (m_StartTime == SDateTime.Invalid)
		{
			m_StartTime = SDateTime.Now();
		}
		
		if (inReset != null)
		{
			// While Reset is held true, the start time moves to now on every update, so every
			// output reads zero until Reset goes false again.
			if (inReset.Value)
			{
				m_StartTime = SDateTime.Now();
			}
			// The container is marked dirty only when Reset changes, on both the rising and the
			// falling edge, not on every update while Reset is held.
			if ((m_Reset && !inReset.Value) ||
			    (!m_Reset && inReset.Value))
			{
				ParentContainer.SetDirty();
			}
			m_Reset = inReset.Value;
		}
		
		
		//Edge detection! No level detection!
		if (inStart != null)
		{
			// Edge!
			if (inStart.Value && !m_Start &&
			    m_StartTime == SDateTime.Invalid)
			{
				// Only if invalid!
				m_StartTime = SDateTime.Now();
				ParentContainer.SetDirty();
			}
			m_Start = inStart.Value;
		}
		
		// With no valid start time the span keeps its default value. Otherwise, a start 3725
		// seconds ago gives Total Seconds 3725, and the other four outputs come from the span's
		// own Days, Hours, Minutes and Seconds methods.
		STimeSpan timeSpan = new STimeSpan();
		if (m_StartTime != SDateTime.Invalid)
		{
			timeSpan = SDateTime.Now() - m_StartTime;
		}
		
		if (outTotalSeconds != null)
		{
			outTotalSeconds.Value = timeSpan.SecondsTotal;
		}
		if (outDays != null)
		{
			outDays.Value = timeSpan.Days();
		}
		if (outHours != null)
		{
			outHours.Value = timeSpan.Hours();
		}
		if (outMinutes != null)
		{
			outMinutes.Value = timeSpan.Minutes();
		}
		if (outSeconds != null)
		{
			outSeconds.Value = timeSpan.Seconds();
		}
	}
	
	
	// Serialization START //
	public override void SerializeToSavegame(IVSLSerializable serialized)
	{
		if (serialized != null)
		{
			// Only the start time's seconds value is stored, under key "st". The last Start and
			// Reset levels are not saved, so edge detection begins fresh after a load.
			serialized.Set("st", m_StartTime.Seconds);
		}
		else
		{
			CDralaviaDebug.LogError("serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!");
		}
	}
	
	public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
	{
		if (serialized != null)
		{
			m_StartTime = new SDateTime(serialized.GetInt("st"));
		}
		else
		{
			throw new GameConfigException("serialized needs to be of type CSerializedQuestNode for a CQuestCollectRewardNode!");
		}
	}
	
	public override bool HasSavegameSerialization { get { return true; } }
	// Serialization END //
}
