/*
 * Component whose methods forward play and stop requests by sound name to the CAudioManager
 * singleton.
 */
using UnityEngine;
using System.Reflection;				// Obfuscation

[AddComponentMenu("DRALAVIAEffects/AudioControl")]
[System.Reflection.Obfuscation(Exclude = true)]
public class CAudioControl : MonoBehaviour
{
	public virtual void PlayAudioLoop(string _audioname)
	{
		PlayAudio(_audioname, PlayType.Loop);
	}
	
	public virtual void PlayAudioOnce(string _audioname)
	{
		PlayAudio(_audioname, PlayType.Once);
	}
	
	public virtual void PlayAudio(string _audioname, PlayType _playType)
	{
		// Instance is set when the manager is added and cleared when it is removed, so calls
		// outside that span are silently dropped.
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Play(_audioname, _playType);
		}
	}
	
	public virtual void StopAudio(string _audioname, PlayType _playType)
	{
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Stop(_audioname);
		}
	}
}
