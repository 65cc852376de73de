/*
 * Visual-scripting value node that splits an exhibition input into its category as an int, a
 * time-limited flag, its fee, its reward and its optional reward. Each Update recomputes the
 * outputs; while the input is null they keep their last values.
 */
using UnityEngine;

using Dralavia.VSL;

[VSLNodeAttribute("Exhibition Info", "Value Provider/")]    
public class CExhibitionInfoNode : CVSLNode
{    
	[NodeInputContactField("Exhibition")]
	protected CExhibitionContact m_InputExhibition;
	
	[NodeOutputContactField("Category")]
	protected CIntContact m_OutputCategory;
	[NodeOutputContactField("Is Time Limited")]
	protected CBoolContact m_OutputTimeLimited;
	[NodeOutputContactField("Fee")]
	protected CResourceContact m_OutputFee;
	[NodeOutputContactField("Reward")]
	protected CResourceContact m_OutputReward;
	[NodeOutputContactField("Optional Reward")]
	protected CResourceContact m_OutputOptionalReward;

    public override void Update()
    {
        base.Update();
		
		if(m_InputExhibition.Value != null)
		{
			m_OutputCategory.Value = (int)m_InputExhibition.Value.Category;
			// An exhibition counts as time-limited whenever its Duration differs from
			// STimeSpan.Invalid.
			m_OutputTimeLimited.Value = m_InputExhibition.Value.Duration != STimeSpan.Invalid;
			m_OutputFee.Value = m_InputExhibition.Value.Fee;
			m_OutputReward.Value = m_InputExhibition.Value.Reward;
			m_OutputOptionalReward.Value = m_InputExhibition.Value.OptionalReward;
		}
	}
}
