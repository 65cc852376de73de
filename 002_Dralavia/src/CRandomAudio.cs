using System.Collections.Generic;
using UnityEngine;

/// plays out randomly one of the audiosources of the audio manager
/// especially usefull when you want to produce sounds, which should
/// not be always the same but 
/// sounds like something is burning
/// plays a random wind sound
/// ... etc

[System.Reflection.Obfuscation(Exclude = true)]
public class CRandomAudio : MonoBehaviour
{
	//the list of the names of the sounds, which shall be played out
	[SerializeField]
	private List<string> m_SoundPrefabNames = new List<string>();
	
	
	public List<string> SoundPrefabNames
	{
		get {return m_SoundPrefabNames;}
		set {m_SoundPrefabNames = value;}
	}
	
	/// plays one of the specified audiosources. If passed _Idx
	/// specified a valid index, this one of the randomly selected
	/// audio elements is played. 
	/// Otherwise random decides the final sound. 
	/// Play-Type is the type how to play the final sound, so wether its one time, looped 
	/// and how it is queued
	public CCategorizedAudio Play(int _Idx, PlayType _PlayType, float _Delay, bool _Ducking)
	{
		int idx = _Idx;

		// Any index outside the list, for example -1, picks a random entry. With an empty list
		// Random.Range(0, 0) returns 0 and the indexing below throws.
		if (idx < 0 || idx >= m_SoundPrefabNames.Count)
		{
			idx = Random.Range(0, m_SoundPrefabNames.Count);
		}

        CDralaviaDebug.LogWarning("Playing Random audio: " + m_SoundPrefabNames[idx] + " NumElements: " + m_SoundPrefabNames.Count);
		return CAudioManager.Instance.Play(m_SoundPrefabNames[idx], _PlayType, _Delay, _Ducking);
	}
	
	/// stops playing all the audio sources, which are associated with this 
	/// random audio
	public void Stop()
	{
		// Every listed sound is stopped, because the caller does not know which one was picked.
		for (int i = 0; i < m_SoundPrefabNames.Count; i++)
		{
			CAudioManager.Instance.Stop(m_SoundPrefabNames[i], false, false);
		}
	}
}
