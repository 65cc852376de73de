/*
 * Wraps an AudioSource so its volume is original volume times the category volume from
 * CAudioManager times a fade value, and its mute follows the category. UpdateAudio uses unscaled
 * time. It counts down a start delay and then asks CAudioManager to play this sound by the
 * object's name; otherwise it advances any fade. Every tick, and every Stop, ends in
 * CheckForDestroy. That step runs a one-shot callback when playback ends, and it asks the manager
 * to destroy the game object or prefab once the sound is finished, unless the keep flags are set.
 */
using System;
using System.Reflection;
using UnityEngine;


/// <summary>
/// Handles Audio and fading(?)
/// </summary>
[AddComponentMenu("DRALAVIAAudio/CCategorizedAudio"), ObfuscationAttribute(Exclude = true)]
[ObfuscationAttribute(Exclude = true)]
public class CCategorizedAudio : MonoBehaviour {

	private AudioSource m_AudioSource;
	private FadeType m_FadingType;
	private PlayType m_PlayType;
	
	/// <summary>
	/// A negative value means the original volume has not been cached yet.
	/// </summary>
	private float m_OrigVolume = -1;
	private float m_FadeSpeedPerSecond;
	private float m_FadeValue = 1.0f;
	private float m_FadeTimeDuration;
	private float m_DelayTimeDuration;
	private bool m_NotYetPlayed = true;
	private bool m_Ducking;
	public bool m_KeepGameObject = true;
	public bool m_KeepPrefab = true;
	public AudioCategory m_AudioCategory;

	/// <summary>
	/// Called once when playback goes from playing to stopped, then cleared together with its
	/// parameters.
	/// </summary>
	private System.Action<object[]> m_Action;
	private object[] m_ActionParams;

	private bool m_bWasPlaying;

    public Action<object[]> Action
	{
        get { return m_Action; }
        set { m_Action = value; }
	}
	
    public object[] ActionParams
	{
        get { return m_ActionParams; }
        set { m_ActionParams = value; }
	}

	public AudioSource AudioSource
	{
		get {
			if (m_AudioSource == null) {
				m_AudioSource = GetComponent<AudioSource>();
			}
			return m_AudioSource;
		}
		set {
			m_AudioSource = value;
		}
	}

	// Caches the original volume when this object is first called.
	public float OrigVolume
	{
		get {
			// Cached on the first read, so later volume writes by UpdateVolume never change the
			// base that fading multiplies.
			if (m_OrigVolume < 0) {
				m_OrigVolume = AudioSource.volume;
			}
			return m_OrigVolume;
		}
	}

	public FadeType FadingType
	{
		get { return m_FadingType; }
		set{ m_FadingType = value;}
	}

	public PlayType PlayType
	{
		get { return m_PlayType; }
		set
		{
			// Assigning KeepCurrent leaves the existing play type in place.
			if (value != PlayType.KeepCurrent)
				m_PlayType = value;
		}
	}

	public float FadeSpeedPerSecond
	{
		get { return m_FadeSpeedPerSecond; }
		set{ m_FadeSpeedPerSecond = value; }
	}

	public float FadeValue
	{
		get { return m_FadeValue; }
		set { m_FadeValue = value; }
	}

	public float DelayTimeDuration
	{
		get { return m_DelayTimeDuration; }
		set { m_DelayTimeDuration = value; }
	}

    public bool NotYetPlayed
    {
        get { return m_NotYetPlayed; }
        set { m_NotYetPlayed = value; }
    }

	public bool Ducking
	{
		get { return m_Ducking; }
		set { m_Ducking = value;}
	}

	public void Init()
	{
		//sound shouldn't play by itself, but when we call Play
		AudioSource.playOnAwake = false;
		UpdateVolume();
		UpdateMute();

	}

	public void UpdateVolume()
	{
		// Clamps the fade to 0..1 before applying it. Example: original volume 0.8, category
		// volume 0.5 and fade 0.5 give a volume of 0.2.
		if (m_FadeValue > 1.0f)
		{
			m_FadeValue = 1.0f;
		}
		else if (m_FadeValue < 0.0f)
		{
			m_FadeValue = 0.0f;
		}

		AudioSource.volume = OrigVolume * CAudioManager.Instance.GetCategoryVolume(m_AudioCategory) * m_FadeValue;
	}

	public void UpdateMute()
	{
		AudioSource.mute = CAudioManager.Instance.GetCategoryMute(m_AudioCategory);
	}

	public bool IsFading()
	{
		return !(m_FadingType == FadeType.NONE);
	}

	public bool IsDelayed()
	{
		return m_DelayTimeDuration > 0.0f;
	}

	public void UpdateAudio(float deltaTime)
	{
		// uses unaffect timescale var

		// Check if Sound is delayed
		if (IsDelayed())
		{
			// DelayTime reached
			m_DelayTimeDuration -= CUtils.DeltaTimeUnaffected;
			// When the countdown passes zero, it is reset to 0 and playback is requested through
			// the manager.
			if (m_DelayTimeDuration < 0.0f)
			{
				m_DelayTimeDuration = 0.0f;
				CAudioManager.Instance.Play(this.name, m_PlayType, Ducking);
			}
		}
		// Check if Sound is fading
		else if (IsFading())
		{
			//NOTE: linear fading not really recommended...
			// Fade it!
			m_FadeValue += m_FadeSpeedPerSecond * CUtils.DeltaTimeUnaffected;
			m_FadeTimeDuration += CUtils.DeltaTimeUnaffected;
			UpdateVolume();

			// Fade's over!
			if (m_FadingType == FadeType.IN)
			{
				if (m_FadeValue >= 1.0f)
				{
					m_FadeValue = 1.0f;
					m_FadingType = FadeType.NONE;
				}
			}
			else if (m_FadingType == FadeType.OUT)
			{
				if (m_FadeValue <= 0.0f)
				{
					m_FadeValue = 0.0f;
					m_FadingType = FadeType.NONE;
					AudioSource.Stop();
				}
			}
		}
		CheckForDestroy();
	}

	public void Play()
	{
		AudioSource src = AudioSource;
		if (src != null)
		{
			if (m_PlayType == PlayType.Loop)
			{
				src.loop = true;
			} else {
				src.loop = false;
			}
			// A looping sound always restarts, while a one-shot sound starts only if it is not
			// already playing.
			if ((m_PlayType == PlayType.Loop) || (!AudioSource.isPlaying))
			{
                UpdateVolume();
                UpdateMute();
				src.Play();
			}
			m_NotYetPlayed = false;
		}
	}

	public void Stop()
	{
        m_NotYetPlayed = false;
		AudioSource src = AudioSource;
       if (src != null)
		{
			src.Stop();
		}
		CheckForDestroy();

	}

	private void CheckForDestroy()
	{
		// no playing or fading or delaying = no use
		CheckForAction();

		CAudioManager audioManager = CAudioManager.Instance;

		// A sound that has never played, or that is still playing, fading or delayed, is kept.
		if (!m_NotYetPlayed && !IsPlaying() && !IsFading() && !IsDelayed())
        {
			if (audioManager != null)
            {
				//lets destroy this
				String soundName = this.name;
				if (!m_KeepGameObject)
				{
					audioManager.DestroyGameObject(soundName);
				}

				if (!m_KeepPrefab)
				{
					audioManager.DestroyPrefab(soundName);
				}
            }
		}
	}

	public bool IsPlaying()
	{
		return AudioSource != null && AudioSource.isPlaying;
	}

	private void CheckForAction()
	{
		bool isPlaying = IsPlaying();
		if (m_Action != null && m_bWasPlaying && !isPlaying)
        {
            m_Action(m_ActionParams);
            m_Action = null;
            m_ActionParams = null;
        }
        m_bWasPlaying = isPlaying;
    }
}
