using System;

using UnityEngine;
using Random = System.Random;

/// <summary>
/// Simple deterministic time event generator - suported by a own update function where an elapsed time
/// is the necessary parameter.
/// </summary>
/// <date>17.08.11
/// created
/// </date>
public class CTimer
{
    public CTimer(float timer)
    {
        m_Timer = timer;
    }

    public void Increase(float _Inc)
    {
        m_Timer += _Inc;
    }

    public void Update(float elapsedTime)
    {
        m_ElapsedTime += elapsedTime;
    }

    /// <summary>
    /// Combines Check() and Reset() into a single call.
    /// </summary>
    /// <returns></returns>
	public virtual bool CheckAndReset()
    {
		bool result = Check();
	    if (result)
            Reset();
        return result;
    }

    public virtual bool Check()
    {
        return (m_ElapsedTime >= m_Timer);
    }

    public virtual void Reset()
    {
        m_ElapsedTime = 0.0f;
    }


	public float GetElapsedTime()
	{
		return m_ElapsedTime;
	}

    public float GetTotalTime()
    {
        return m_Timer;
    }

	/// <summary>
	/// Despite its name, this sets the elapsed time, not the total.
	/// </summary>
	public void SetTotalTime(float _Time)
	{
		m_ElapsedTime = _Time;
	}

    /// <summary>
    /// Ensure triggering on next call.
    /// </summary>
    public virtual void SetTriggered()
    {
        m_ElapsedTime = m_Timer;
    }

	protected float m_Timer;
	protected float m_ElapsedTime;
}

/// <summary>
/// Non-deterministic timer - randomize the timing for events.
/// </summary>
/// <date>17.08.11
/// created
/// </date>
public class CTimerRandom : CTimer
{
    public CTimerRandom(float timer, float var) : base(timer)
    {
        m_Var = var;
        m_Random = new Random();
        CalcNextIntervall();
    }

    protected void CalcNextIntervall()
    {
        // q is uniform in [-var, var); timer 2 with var 0.25 gives intervals in [1.5, 2.5).
        float q = (float)((2.0 * m_Random.NextDouble() - 1.0) * m_Var);
        m_NextIntervall = (1.0f + q) * m_Timer;
    }

    public override bool Check()
    {
        return (m_ElapsedTime >= m_NextIntervall);
    }

    public override void Reset()
    {
        base.Reset();
        CalcNextIntervall();
    }

    public override void SetTriggered()
    {
        m_ElapsedTime = m_NextIntervall;
    }

	protected float m_Var;
	protected Random m_Random;
	protected float m_NextIntervall;
}
    
/// <summary>
/// A non-deterministic timer with a variation and probability on the initial time.
/// </summary>
/// <date>17.08.11
/// created
/// </date>
public class CTimerRandomProb : CTimerRandom
{
    public CTimerRandomProb(float timer, float var) : base(timer, var) 
    {
    }

    public CTimerRandomProb(float timer, float var, float _Propability) : base(timer, var)
    {
        m_Probability = _Propability;
        m_CurrentProbability = _Propability;
    }

    public override bool CheckAndReset()
    {
		bool result = Check();
        if (result)
        {
            // An elapsed interval fires only with the current probability, but it resets in either
            // case.
            result = (m_Random.NextDouble() <= m_CurrentProbability);
            Reset();
        }
        return result;
    }

    public override void SetTriggered()
    {
        base.SetTriggered();
        // A forced trigger always fires on the next check; Reset restores the configured
        // probability.
        m_CurrentProbability = 1.0f;
    }

    public override void Reset()
    {
        base.Reset();
        CalcNextIntervall();
        m_CurrentProbability = m_Probability;
    }

    protected float m_Probability = 1.0f;
    protected float m_CurrentProbability = 1.0f;
}
