/*
 * Private handlers that pass a sound name to the CAudioManager singleton; each does nothing when
 * no instance exists. The crossfade variants share m_AudioCurrentCrossFade: they fade out the
 * sound recorded there, fade in the new one and record it, so one crossfade sound is tracked at a
 * time. Every fade uses m_AudioFadeDuration, which AudioManager_SetFadeDuration changes for later
 * calls.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude=true)]
[AddComponentMenu("DRALAVIA AnimationEvents/DefaultEvents (Sound)")]
[Obfuscation(Exclude=true)]
public class CDralaviaAnimationDefaultEvents : MonoBehaviour
{
	/// <summary>
	/// Name of the sound last started by a crossfade method; empty means none is tracked.
	/// AudioManager_StopSound and AudioManager_FadeOut leave it unchanged.
	/// </summary>
	string					m_AudioCurrentCrossFade = string.Empty;
	/// <summary>
	/// Duration given to every fade in and fade out here; 1.0 until AudioManager_SetFadeDuration
	/// sets another value.
	/// </summary>
	float					m_AudioFadeDuration = 1.0f;

	private void AudioManager_PlaySound(string _SoundName)
	{		 
		 if(CAudioManager.Instance != null)
		 {
			CAudioManager.Instance.Play(_SoundName);
		 }
	}
	
	private void AudioManager_PlaySoundLooped(string _SoundName)
	{
		 if(CAudioManager.Instance != null)
		 {
			CAudioManager.Instance.Play(_SoundName,PlayType.Loop);
		 }
	}
	
	
	private void AudioManager_StopSound(string _SoundName)
	{
		if(CAudioManager.Instance != null)
		 {
			 CAudioManager.Instance.Stop(_SoundName);
		 }
	}
	
	private void AudioManager_PlayAndPrepareSoundForCrossFade(string _SoundName)
	{
		// A request for the sound already recorded does nothing, so repeated events do not restart
		// it.
		if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
		 {
			// On the first crossfade nothing is recorded yet, so there is nothing to fade out.
			if(m_AudioCurrentCrossFade != string.Empty)
		 	{
		 		CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);	
		 	}
		 	CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
		 	m_AudioCurrentCrossFade = _SoundName;
		 }
	}
	
	private void AudioManager_PlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
	{
		if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
		 {
			if(m_AudioCurrentCrossFade != string.Empty)
		 	{
		 		CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);	
		 	}
		 	CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
		 	m_AudioCurrentCrossFade = _SoundName;
		 }
	}
	
	private void AudioManager_RePlayLoopedAndPrepareSoundForCrossFade(string _SoundName)
	{
		if(CAudioManager.Instance != null && m_AudioCurrentCrossFade != _SoundName)
		 {
			if(m_AudioCurrentCrossFade != string.Empty)
		 	{
		 		CAudioManager.Instance.Fade(m_AudioCurrentCrossFade, m_AudioFadeDuration, FadeType.OUT);	
		 	}
			// Unlike the other looped crossfade, this stops the new sound by name before fading it
			// in again.
			CAudioManager.Instance.Stop(_SoundName);
		 	CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
		 	m_AudioCurrentCrossFade = _SoundName;
		 }
	}
	
	private void AudioManager_PlayAndFadeIn(string _SoundName)
	{
		if(CAudioManager.Instance != null)
		 {
		 	CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Once, m_AudioFadeDuration);
		 }
	}
	
	private void AudioManager_PlayLoopedAndFadeIn(string _SoundName)
	{
		if(CAudioManager.Instance != null)
		 {
		 	CAudioManager.Instance.PlayAndFadeIn(_SoundName, PlayType.Loop, m_AudioFadeDuration);
		 }
	}
	
	private void AudioManager_FadeOut(string _SoundName)
	{
		if(CAudioManager.Instance != null)
		 {
				CAudioManager.Instance.Fade(_SoundName, m_AudioFadeDuration, FadeType.OUT);
		 }
	}

	private void AudioManager_SetFadeDuration(float _FadeDuration)
	{
		m_AudioFadeDuration = _FadeDuration;
	}
}
