/*
 * Moves an arrow along a bar to show the normalized prestige ratio from the guest generation
 * table, easing it toward the latest value. OnInitGuiElements finds the bar and arrow, snaps the
 * arrow to the ratio fetched with argument true, and marks the component initialized. OnActivate,
 * and every OnUpdate while AutoTraceChange is on, calls TraceChange, which reads the ratio with
 * argument false and passes a step toward it to AdjustArrowPosition. Horizontal and Inverted are
 * read on every placement, so changing them takes effect on the next update.
 */
using System;

public class CPrestigeRatioComponent : CGuiLogicComponent 
{
	//--------------------------------------------------------------------------
	// protected member
	private UnityEngine.RectTransform 	m_BarTransform = null;
	private UnityEngine.RectTransform	m_Arrow = null;
	/// <summary>
	/// Target ratio from the most recent TraceChange read.
	/// </summary>
	private float 						m_fDstRatio = .0f;
	/// <summary>
	/// Ratio the arrow currently shows, always the last clamped factor given to
	/// AdjustArrowPosition; TraceChange eases from here toward m_fDstRatio.
	/// </summary>
	private float						m_fCurAnimRatio = .0f;
	
	/// <summary>
	/// Set only at the end of OnInitGuiElements; until then the bar and arrow transforms are null,
	/// so OnUpdate must not place the arrow.
	/// </summary>
	private bool						m_bInitialized = false;
	private bool						m_bIsHorizontal = false;
	private bool 						m_bInverted = false;
	private bool 						m_bTraceChange = true;

	//--------------------------------------------------------------------------
	protected override void OnInitGuiElements() 
	{
		base.OnInitGuiElements();
		m_BarTransform = FindTransform("PrestigeRatio");
		m_Arrow = FindTransform("PrestigeRatio_Arrow");

		// The arrow starts at the current ratio without animating, so it does not slide in from
		// zero on the first update.
		m_fCurAnimRatio = CStaticDataManager.Instance.GetGuestGenerationTable().GetNormalizedPrestigeRatio(true);
		m_fDstRatio = m_fCurAnimRatio;
		AdjustArrowPosition(m_fDstRatio);

		m_bInitialized = true;
	}

	//--------------------------------------------------------------------------
	public bool IsInitialized
	{
		get { return m_bInitialized; }
	}

	//--------------------------------------------------------------------------
	public bool Horizontal
	{
		get { return m_bIsHorizontal; }
		set { m_bIsHorizontal = value; }
	}

	//--------------------------------------------------------------------------
	public bool Inverted
	{
		get { return m_bInverted; }
		set { m_bInverted = value; }
	}

	//--------------------------------------------------------------------------
	public bool AutoTraceChange
	{
		get { return m_bTraceChange; }
		set { m_bTraceChange = value;}
	}

	//--------------------------------------------------------------------------
	protected override void OnActivate() 
	{
		base.OnActivate();

		// Runs one step on activation even when AutoTraceChange is off.
		TraceChange();
	}

	//--------------------------------------------------------------------------
	protected override void OnDeactivate() 
	{
		base.OnDeactivate();
		
	}

	//--------------------------------------------------------------------------
	private void AdjustArrowPosition(float _fFactor)
	{
		_fFactor = UnityEngine.Mathf.Clamp(_fFactor, .0f, 1.0f);

		// Inverted measures from the far end of the bar: a factor of 0.25 places the arrow at 75%
		// of its length.
		float invFactor = Inverted ? 1.0f - _fFactor : _fFactor;
		float xOffset = 0;
		if(Horizontal)
		{
			xOffset = m_BarTransform.sizeDelta.x * invFactor;
			// Keeps the arrow 10 units inside each end: on a 200-wide bar a factor of 0.02 gives
			// 4, which is raised to 10.
			xOffset = UnityEngine.Mathf.Clamp(xOffset, 10, m_BarTransform.sizeDelta.x - 10);
			m_Arrow.transform.localPosition = new UnityEngine.Vector3(xOffset, 0, 0);
		}
		else
		{
			xOffset = m_BarTransform.sizeDelta.y * invFactor;
			// The vertical clamp applies only when the bar is taller than 20, so a very short bar
			// uses the unclamped offset.
			if(m_BarTransform.sizeDelta.y > 20)
			{
				xOffset = UnityEngine.Mathf.Clamp(xOffset, 10, m_BarTransform.sizeDelta.y - 10);
			}
			m_Arrow.transform.localPosition = new UnityEngine.Vector3(0, xOffset, 0);
		}

		// Stores the clamped factor, not the pixel offset, so the next Lerp starts from the shown
		// ratio.
		m_fCurAnimRatio = _fFactor;
	}

	//--------------------------------------------------------------------------
	public override void OnUpdate() 
	{
		base.OnUpdate();

		// Skips updates until the transforms exist, and when tracing is left to explicit
		// TraceChange calls.
		if(!m_bInitialized || !AutoTraceChange)
			return;

		TraceChange();
	}

	//--------------------------------------------------------------------------
	public void TraceChange()
	{
		m_fDstRatio = CStaticDataManager.Instance.GetGuestGenerationTable().GetNormalizedPrestigeRatio(false);

		// interpolate only if it has changed
		if(Math.Abs(m_fDstRatio - m_fCurAnimRatio) > 0.01f)
		{
			// Moves a deltaTime-sized fraction of the remaining gap each frame: current 0.2,
			// target 0.8 and deltaTime 0.02 give 0.212.
			AdjustArrowPosition(UnityEngine.Mathf.Lerp(m_fCurAnimRatio, m_fDstRatio, UnityEngine.Time.deltaTime * 1f));
		}
		else
		{
			// Within 0.01 the arrow snaps exactly to the target, ending the approach.
			AdjustArrowPosition(m_fDstRatio);
		}
	}
}
