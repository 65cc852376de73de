using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

//Ignore warnings
#pragma warning disable 1591

/// <summary>
/// Audio manager to play sounds.
/// </summary>
public class CAudioManager : CDralaviaManagerBase
{
	/// <summary>
	/// Every warning from this manager is logged under this category.
	/// </summary>
	private const CDralaviaLogType LOGTYPE = CDralaviaLogType.MANAGERS_AUDIO;
	
	// singleton
	private static CAudioManager s_Instance = null;

	/// <summary>
	/// Set from the AudioCategory enum, which assumes the enum values run 0..n-1 so they can index
	/// the arrays below.
	/// </summary>
	int m_NumberOfAudioTypes = 0;
	
	// volume and mute of categories
	private float[] m_CategoryVolumes = null;
	private bool[] m_CategoryMutes = null;
	
	// global audio listener for for the audio-prefabs
	private AudioListener m_AudioListener = null;
	
	// dynamic prefab instances
	private GameObject m_AudioPrefabGameObject = null;
	
	// list of loaded prefabs, mapped from prefab path
	private Dictionary<string, GameObject> m_AudioPrefabs = new Dictionary<string, GameObject>();
	// list of instantiated sounds, mapped from name
	private Dictionary<string, CCategorizedAudio> m_CategorizedAudios = new Dictionary<string, CCategorizedAudio>();
	// list of instantiated random-containers, mapped from name
	private Dictionary<string, CRandomAudio> m_RandomAudios = new Dictionary<string, CRandomAudio>();
	
	// container object for instances of the CCategorizedAudio prefabs 
	private GameObject m_AudioPrefabsContainer = null;
	
	// if missing/misspelled audio file and "Play()" is called, the debug-log gets spammed and can cause heavy fps drop
	private bool m_bLogWarningsEnabled = true;
	public bool LogWarningsEnabled 
	{ 
		get { return m_bLogWarningsEnabled; } 
		set { m_bLogWarningsEnabled = value; } 
	}
	
	// ducking
	private float m_DuckingVolume = 0.4f;
	private float m_DuckingFadeOutTime = 0.2f;
	private float m_DuckingFadeInTime = 0.5f;
	private float m_DuckingFadeOutStartTime = float.MinValue;
	private float m_DuckingFadeInStartTime = float.MinValue;
	private float m_DuckingCurrentMultiplier = 1f;
	private AudioCategory[] m_DuckingCategories = new AudioCategory[1] { AudioCategory.MUSIC };
	/// <summary>
	/// While this list is non-empty, the ducked categories are held down at the ducking volume.
	/// </summary>
	private List<CCategorizedAudio> m_DuckingPrimaryAudios; // dialogues etc. ducking is enabled if count > 0
	
	// prefab settings
	private CAudioManagerSettings m_Settings;
	
	// temporary variables:
	// ---------------------
	private CCategorizedAudio[] m_TempCopy = new CCategorizedAudio[64];
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	public static CAudioManager Instance { get { return s_Instance; } } 
	
	/// <summary>
	/// Order matters: the arrays are sized before anything can call Get/SetCategoryVolume, and the
	/// settings prefab must be loaded before any play call builds resource paths.
	/// </summary>
	protected override void OnAddManager()
	{
		s_Instance = this;
		
		m_NumberOfAudioTypes = Enum.GetNames( typeof(AudioCategory) ).Length;
		
		m_CategoryVolumes = new float[m_NumberOfAudioTypes];
		m_CategoryMutes = new bool[m_NumberOfAudioTypes];
		
		for (int i = 0; i < m_NumberOfAudioTypes; ++i)
		{
			m_CategoryVolumes[i] = 1f;
			m_CategoryMutes[i] = false;
		}
		
		// search/create for global audiolistener
		GameObject lAudioListenerGO = GameObject.Find("AudioListenerGameObject");
		if (lAudioListenerGO != null)
		{
			m_AudioListener = lAudioListenerGO.GetComponent<AudioListener>();
		}
		
		// Throws if the settings prefab is missing; the manager cannot work without it.
		GameObject lAudioSettingPrefab = (GameObject)Resources.Load("Sounds/AudioPrefab");
		m_Settings = lAudioSettingPrefab.GetComponent<CAudioManagerSettings>();
		
		m_AudioPrefabsContainer = new GameObject("AudioPrefabsContainer");
		// The container outlives scene loads, so instantiated sounds persist across scenes.
		m_AudioPrefabsContainer.AddComponent<CDontDestroyOnLoad>();
		m_AudioPrefabsContainer.AddComponent<AudioListener>();
		
		m_DuckingPrimaryAudios = new List<CCategorizedAudio>();
	}
	
	//--------------------------
	// Persistance
	//--------------------------
	
	/// <summary>
	/// Serialize the specified _ms. (Save state)
	/// </summary>
	/// <param name='_ms'>
	/// _ms.
	/// </param>
	public void Serialize(System.IO.MemoryStream _ms)
	{
		// number of categories
		CUtils.WriteToStream(_ms, m_NumberOfAudioTypes);
		
		// CategoryVolumes & CategoryMute
		for (int i = 0; i < m_NumberOfAudioTypes; ++i)
		{
			// Layout is the count, then pairs of (float volume, bool mute) per category, in enum
			// order.
			CUtils.WriteToStream(_ms, m_CategoryVolumes[i]);
			CUtils.WriteToStream(_ms, m_CategoryMutes[i]);
		}
	}
	
	/// <summary>
	/// Uses the count from the stream; if it is larger than the current enum, indexing the category
	/// arrays throws, and if it is smaller, the remaining categories keep their values.
	/// </summary>
	public void DeSerialize(System.IO.MemoryStream _ms)
	{
		// number of categories
		int lNumberOfCategories = CUtils.ReadFromStreamInt(_ms);
		
		// CategoryVolumes & CategoryMute
		for (int i = 0; i < lNumberOfCategories; ++i)
		{
			// Goes through the setters so the clamp is applied and live sounds are updated.
			SetCategoryVolume((AudioCategory)(i), CUtils.ReadFromStreamFloat(_ms));
			SetCategoryMute((AudioCategory)(i), CUtils.ReadFromStreamBool(_ms));
		}
	}
	
	protected override void OnRemoveManager()
	{
		// Clears the singleton so that callers guarded by Instance != null stop using the removed
		// manager.
		s_Instance = null;
		
		// unload unused assets, because static does not die at scene loading
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Deactivates the global audio listener.
	/// </summary>
	public void DeactivateGlobalAudioListener()
	{
		if (m_AudioListener != null)
		{
			m_AudioListener.enabled = false;
		}
	}
	
	/// <summary>
	/// Activates the global audio listener.
	/// </summary>
	public void ActivateGlobalAudioListener()
	{
		if (m_AudioListener != null)
		{
			m_AudioListener.enabled = true;
		}
	}
	
	/// <summary>
	/// Gets all categorized audios where name matches regular expression.
	/// </summary>
	/// <returns>
	/// An empty list
	/// </returns>
	/// <param name='regularExpression'>
	/// Regex.
	/// </param>
	public List<CCategorizedAudio> GetByMatchingNameRegularExpression(string regularExpression)
	{
		// Always returns an empty list; the argument is not used.
		List<CCategorizedAudio> lResult = new List<CCategorizedAudio>();
		
		return lResult;
	}
	
	/// <summary>
	/// Plays the audio with name and fades it automaticall in / out.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	/// <param name='_FadeDuration'>
	/// _ fade duration in seconds.
	/// </param>
	/// <returns>
	/// true if audio with given name exists, false otherwise
	/// </returns>
	public bool PlayAndFadeIn (string _Name, PlayType _PlayType, float _FadeDuration)
	{
		GameObject lSoundGO = GetGameObject(_Name);
		
		CCategorizedAudio lCategorizedAudio = null;
		if (lSoundGO != null)
		{
			lCategorizedAudio = lSoundGO.GetComponent<CCategorizedAudio>();
			// Starts at full fade, then the Fade call below resets FadeValue to 0; on a source
			// that isn't playing, Fade returns early and only the zero set here remains.
			Play(lCategorizedAudio, _PlayType, false);
		}
		else
		{
			// try random audio
			CRandomAudio lRandomAudio = GetRandomAudio(_Name);
			if (lRandomAudio != null)
			{
				// The argument -1 is handed to CRandomAudio unchanged.
				lCategorizedAudio = lRandomAudio.Play(-1, _PlayType, 0, false);
			}
		}
		
		if (lCategorizedAudio != null)
		{
			// fade in
			lCategorizedAudio.FadeValue = 0f;
			Fade(lCategorizedAudio, _FadeDuration, FadeType.IN);
			return true;
		}
		else
		{
			CDralaviaDebug.LogWarning("PlayAndFadeIn(...) no such sound: " + _Name, LOGTYPE);
			return false;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is playing the specified _Name.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is playing the specified _Name; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='_Name'>
	/// If set to <c>true</c> name.
	/// </param>
	public bool IsPlaying(string _Name)
	{
		// Looks only at sounds that are already instantiated, so asking never loads a prefab.
		GameObject lSoundGO = SearchExistingGameObjects(_Name);
		if (lSoundGO != null)
		{
			CCategorizedAudio lAudio = lSoundGO.GetComponent<CCategorizedAudio>();
			if (lAudio != null && lAudio.IsPlaying())
			{	// already existing				
				return true;
			}
		}
				
		return false;
	}
	
	/// <summary>
	/// Tries to play the audio with the given name.
	/// </summary>
	/// <returns>
	/// The handle.
	/// </returns>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	public CCategorizedAudio TryPlay(string _Name)
	{
		return TryPlay(_Name, PlayType.Once);
	}
	
	/// <summary>
	/// Tries to play the audio with the given name and playtype
	/// </summary>
	/// <returns>
	/// The handle.
	/// </returns>
	/// <param name='_Name'>
	/// Name.
	/// </param>
	/// <param name='_PlayType'>
	/// _ play type.
	/// </param>
	public CCategorizedAudio TryPlay(string _Name, PlayType _PlayType)
	{
		// A sound that is already playing is returned untouched; otherwise Play is called.
		GameObject lSoundGO = SearchExistingGameObjects(_Name);
		if (lSoundGO != null)
		{
			CCategorizedAudio lAudio = lSoundGO.GetComponent<CCategorizedAudio>();
			if (lAudio == null || !lAudio.IsPlaying())
			{
				return Play(_Name, _PlayType);
			}
			return lAudio;
		}
		return Play(_Name, _PlayType);
	}
	
	/// <summary>
	/// Plays the audio with the given name and callback-function
	/// _Action will be called after all sfx-clips have been played.
	/// Set to null to not trigger callback, eg. if already triggered through _Action
	/// </summary>
	/// <param name='_Name'>
	/// _Name.
	/// </param>
	/// <param name='_Action'>
	/// _ action.
	/// </param>
	/// <param name='_Params'>
	/// _ params.
	/// </param>
	public CCategorizedAudio PlayWithAction(string _Name, Action<object[]> _Action, object[] _Params)
	{
		CCategorizedAudio ca = GetCategorizedAudio(_Name);
		
		if (ca != null)
		{
			ca.Action = _Action;
			ca.ActionParams = _Params;
			// The play type is forced to Once so that the callback can fire.
			ca.PlayType = PlayType.Once; // callback only triggers in 'once' mode
			ca.Play();
			return ca;
		}
		else
		{
			CDralaviaDebug.LogWarning("PlayWithAction(): No such sound-prefab: " + _Name, LOGTYPE);
			return null;
		}
	}
	
	public CCategorizedAudio Play(string _Name)
	{
		return Play(_Name, PlayType.Once, false);
	}
	
	public CCategorizedAudio Play(string _Name, PlayType _PlayType)
	{
		return Play(_Name, _PlayType, false);
	}
	
	public CCategorizedAudio Play(string _Name, PlayType _PlayType, bool _Ducking)
	{
		return Play(_Name, _PlayType, 0f, _Ducking);
	}
	
	public CCategorizedAudio Play(string _Name, PlayType _PlayType, float _DelayInSeconds)
	{
		return Play(_Name, _PlayType, _DelayInSeconds, false);
	}
	
	/// <summary>
	/// With a positive delay, the sound is only configured and returned; playback and ducking are
	/// left to its own update. Ducking registration happens only for an immediate play.
	/// </summary>
	public CCategorizedAudio Play(string _Name, PlayType _PlayType, float _DelayInSeconds, bool _Ducking)
	{
		GameObject lSoundGO = GetGameObject(_Name);
		
		if (lSoundGO != null)
		{
			CCategorizedAudio lCategorizedAudio = lSoundGO.GetComponent<CCategorizedAudio>();
			
			if (lCategorizedAudio != null)
			{
				if (_DelayInSeconds > 0f)
				{	// use delayTime
					lCategorizedAudio.DelayTimeDuration = _DelayInSeconds;
					lCategorizedAudio.PlayType = _PlayType;
					lCategorizedAudio.Ducking = _Ducking;
					return lCategorizedAudio;
				}
				else
				{	// delay = 0 => play
					return Play(lCategorizedAudio, _PlayType, _Ducking);
				}
			}
		}
		else
		{
			// try random audio
			CRandomAudio lRandomAudio = GetRandomAudio(_Name);
			
			if (lRandomAudio != null)
			{
				// Random containers get no delay; the delay argument is dropped on this path.
				return lRandomAudio.Play(-1, _PlayType, 0, _Ducking);
			}
		}
		
		// Also reached when the object exists but has no CCategorizedAudio component.
		if (m_bLogWarningsEnabled)
			CDralaviaDebug.LogWarning("No such sound-prefab: " + _Name, LOGTYPE);
		
		return null;
	}
	
	/// <summary>
	/// Play a categorized audio. Expects the CCategorizedAudio instance not to be playing.
	/// </summary>
	/// <returns>The given CCategorizedAudio</returns>
	/// <param name="ca">Ca.</param>
	/// <param name="_PlayType">_ play type.</param>
	/// <param name="_Ducking">_ ducking.</param>
	private CCategorizedAudio Play(CCategorizedAudio ca, PlayType _PlayType, bool _Ducking)
	{
		// Playing the same sound twice with ducking adds it twice; each entry is removed
		// separately once it stops.
		ca.PlayType = _PlayType;
		ca.Play();
		if (_Ducking == true)
		{
			m_DuckingPrimaryAudios.Add(ca);
			// Only the first primary restarts the fade-out clock, so overlapping primaries don't
			// restart the duck.
			if (m_DuckingPrimaryAudios.Count == 1)
			{
				m_DuckingFadeOutStartTime = Time.time;
			}
		}
		return ca;
	}
	
	/// <summary>
	/// Searches the existing game objects.
	/// </summary>
	/// <returns>
	/// The existing game objects.
	/// </returns>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	private GameObject SearchExistingGameObjects(string _Name)
	{
		CCategorizedAudio lAudio = null;
		m_CategorizedAudios.TryGetValue(_Name, out lAudio);
		
		if (lAudio != null)
		{	// already existing				
			return lAudio.gameObject;
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Searches the existing prefabs.
	/// </summary>
	/// <returns>
	/// The existing prefabs.
	/// </returns>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	private GameObject SearchExistingPrefabs(string _Name)
	{
		GameObject lGameObject;
		if (m_AudioPrefabs.TryGetValue(_Name, out lGameObject) == true)
		{
			// Sound objects are keyed by name; Add throws if the name is already present, so call
			// this only after SearchExistingGameObjects returned null.
			GameObject lAudioGO = (GameObject)(UnityEngine.Object.Instantiate(lGameObject));
			lAudioGO.name = _Name;
			lAudioGO.transform.parent = m_AudioPrefabsContainer.transform;
			m_CategorizedAudios.Add(_Name, lAudioGO.GetComponent<CCategorizedAudio>());
			return lAudioGO;
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Loads the audio prefab and create game object.
	/// </summary>
	/// <returns>
	/// The audio prefab and create game object.
	/// </returns>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	private GameObject LoadAudioPrefabAndCreateGameObject(string _Name)
	{
		
		// Path is the runtime prefix with the name appended, for example prefix "Sounds/SFX/" and
		// name "Boom" give "Sounds/SFX/Boom".
		GameObject lGameObjectPrefab = Resources.Load(m_Settings.RuntimePrefabPath + _Name) as GameObject;
		
		if (lGameObjectPrefab != null)
		{
			// for future use load from list of prefabs
			lGameObjectPrefab.name = _Name; // for easier search
			// The prefab is cached so that later instantiations skip Resources.Load.
			m_AudioPrefabs.Add(_Name, lGameObjectPrefab);
			
			// game-object
			GameObject lGameObject = (GameObject)(UnityEngine.Object.Instantiate(lGameObjectPrefab));
			lGameObject.transform.parent = m_AudioPrefabsContainer.transform;
			
			CCategorizedAudio lCategorizedAudio = lGameObject.GetComponent<CCategorizedAudio>();
			// Init runs only on this first-load path; copies made in SearchExistingPrefabs do not
			// call it.
			lCategorizedAudio.Init();
								
			lGameObject.name = _Name; // for easier search
			
			m_CategorizedAudios.Add(_Name, lCategorizedAudio);	
			
			return lGameObject;
		}
		else
		{
			if (m_bLogWarningsEnabled)
				CDralaviaDebug.LogWarning("Could not find CCategorizedAudio prefab with name: " + m_Settings.RuntimePrefabPath + _Name, LOGTYPE);	
		}
		
		return null;
	}
	
	private CRandomAudio GetRandomAudio(string _Name)
	{
		CRandomAudio lRandomAudio = null;
		if (!m_RandomAudios.TryGetValue(_Name, out lRandomAudio))
		{
			lRandomAudio = LoadRandomAudioPrefab(_Name);
		}
		return lRandomAudio;
	}
	
	private CRandomAudio LoadRandomAudioPrefab(string _Name)
	{
		// Returns the prefab asset itself, not an instance; the name assignment below therefore
		// renames the loaded asset.
		GameObject lRandomGO = (GameObject)Resources.Load(m_Settings.RuntimeRandomContainerPath + _Name);
		
		if (lRandomGO != null)
		{
			CRandomAudio lRandomAudio = lRandomGO.GetComponent<CRandomAudio>();
			lRandomAudio.name = _Name;
			m_RandomAudios.Add(_Name, lRandomAudio);
			return lRandomAudio;
		}
		else
		{
			if (m_bLogWarningsEnabled)
				CDralaviaDebug.LogWarning("CAudioManager.LoadRandomAudioPrefab(...): Could not find CRandomAudio prefab with name: " + _Name, LOGTYPE);	
		}
		
		return null;
	}
	
	/// <summary>
	/// Lookup order is live instance, then cached prefab, then Resources; each step registers its
	/// result so the next call hits the first step.
	/// </summary>
	private GameObject GetGameObject(string _Name)
	{
		GameObject lAudioGO = SearchExistingGameObjects(_Name);
		if (lAudioGO == null) // not existing yet
		{
			// search existing and instantiate from prefabs
			lAudioGO = SearchExistingPrefabs(_Name);
			if (lAudioGO == null) // prefab does not already exist
			{
				// load audio prefab and instantiate as game object
				lAudioGO = LoadAudioPrefabAndCreateGameObject(_Name);
			}
		}
		return lAudioGO;
	}
	/// <summary>
	/// Stops the and cancels the call back, if sound was stopped
	/// </summary>
	public void StopAndCancelCallback(string _Name)
	{
		Stop(_Name, true, true);
	}

	/// <summary>
	/// Stop the specified _Name.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	public void Stop (string _Name)
	{
		Stop(_Name, true, false);
	}
	
	/// <summary>
	/// Stop the specified _Name.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	/// <param name='_DoWarn'>
	/// _  do warn.
	/// </param>
	public void Stop (string _Name, bool _DoWarn, bool _bCancelCallback)
	{
		// Stopping a name that was never played loads and instantiates it first.
		CCategorizedAudio lCA = GetCategorizedAudio( _Name);

		if (lCA != null)
		{
			if (_bCancelCallback)
			{
				lCA.Action = null;
				lCA.ActionParams = null;
			}
			lCA.Stop();
		}
		else if (_DoWarn)
			CDralaviaDebug.LogWarning("CAudioManager.Stop(...): Did not find sound with name: " + _Name, LOGTYPE);
	}
	
	/// <summary>
	/// Stop all sounds containing the name variant.
	/// </summary>
	public void StopVariant(string _Name)
	{
		foreach(KeyValuePair<string, CCategorizedAudio> entry in m_CategorizedAudios)
		{
			// A substring match, so "Hit" also stops "BigHit01".
			if(entry.Key.Contains(_Name))
			{
				if (entry.Value != null)
				{
					entry.Value.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Stop all sounds (of binary found names of audio sources).
	/// </summary>
	public void StopAll()
	{
		// Stops the AudioSource directly, bypassing CCategorizedAudio.Stop and its callback and
		// cleanup logic.
		foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
		{
			audio.AudioSource.Stop();
		}
	}
	
	/// <summary>
	/// Stop and clear all sounds having passed the given audio category.
	/// Ignores lifetime and settings on keeping of resources.
	/// </summary>
	/// <param name="audioCategory">Audio category.</param>
	public void StopAndClearCategory(AudioCategory audioCategory)
	{
		foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
		{
			if (audio.m_AudioCategory == audioCategory)
			{
				// Clearing the keep flags and NotYetPlayed lets Stop release the object and prefab
				// despite their settings.
				audio.m_KeepGameObject = false;
				audio.m_KeepPrefab = false;
				audio.NotYetPlayed = false;
				audio.Stop();
			}
		}
	}
	
	/// <summary>
	/// Stop and clear all sounds.
	/// Ignores lifetime and settings on keeping of resources.
	/// </summary>
	public void StopAndClearAll()
	{
		foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
		{
			audio.m_KeepGameObject = false;
			audio.m_KeepPrefab = false;
			audio.NotYetPlayed = false;
			audio.Stop();
		}
	}
	
	//-----------------------
	// VOLUME / MUTE
	//-----------------------
	
	/// <summary>
	/// Gets the volume of the given category.
	/// </summary>
	/// <returns>
	/// The volume of the category.
	/// </returns>
	/// <param name='audioCategory'>
	/// Audio category.
	/// </param>
	public float GetCategoryVolume(AudioCategory audioCategory)
	{
		float lDuckMultiplier = 1f;
		// Ducking scales only the categories listed in m_DuckingCategories; with a 0.4 multiplier,
		// a music volume of 0.5 reads back as 0.2.
		foreach (AudioCategory lAffectedAC in m_DuckingCategories)
		{
			if (lAffectedAC == audioCategory)
			{
				lDuckMultiplier = m_DuckingCurrentMultiplier;
			}
		}
		return m_CategoryVolumes[(int)(audioCategory)] * lDuckMultiplier;
	}
	
	/// <summary>
	/// Sets the volume of the given category.
	/// This influences all sounds currently playing!
	/// </summary>
	/// <param name='audioCategory'>
	/// Audio category.
	/// </param>
	/// <param name='categoryVolume'>
	/// Category volume.
	/// </param>
	public void SetCategoryVolume(AudioCategory audioCategory, float categoryVolume)
	{
		// Values below 0.01 snap to 0 and values above 1 clamp to 1, so 0.005 becomes 0 and 1.3
		// becomes 1.
		if (categoryVolume < 0.01f)
			categoryVolume = 0.0f;
		else // clamp
		if (categoryVolume > 1f)
			categoryVolume = 1f;
	
		m_CategoryVolumes[(int)(audioCategory)] = categoryVolume;
		
		foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
		{
			if (audio.m_AudioCategory == audioCategory)
				audio.UpdateVolume();
		}
	}
	
	/// <summary>
	/// Gets category mute.
	/// </summary>
	/// <returns>
	/// The category mute.
	/// </returns>
	/// <param name='audioCategory'>
	/// Audio category.
	/// </param>
	public bool GetCategoryMute(AudioCategory audioCategory)
	{		
		return m_CategoryMutes[(int)(audioCategory)];
	}
	
	/// <summary>
	/// Sets category mute.
	/// </summary>
	/// <param name='_AudioCategory'>
	/// _ audio category.
	/// </param>
	/// <param name='_Mute'>
	/// _ mute.
	/// </param>
	public void SetCategoryMute(AudioCategory _AudioCategory, bool _Mute)
	{		
		m_CategoryMutes[(int)(_AudioCategory)] = _Mute;
		
		foreach (CCategorizedAudio lAudio in m_CategorizedAudios.Values)
		{
			if (lAudio.m_AudioCategory == _AudioCategory)
				lAudio.UpdateMute();
		}
	}
	
	/// <summary>
	/// Toggles the category mute.
	/// </summary>
	/// <param name='audioCategory'>
	/// Audio category.
	/// </param>
	public void ToggleCategoryMute(AudioCategory audioCategory)
	{
		SetCategoryMute(audioCategory, !m_CategoryMutes[(int)(audioCategory)]);
	}
	
	/// <summary>
	/// Mute / un-mute all audios.
	/// </summary>
	/// <param name='_Mute'>
	/// _ mute.
	/// </param>
	public void SetMuteAllCategories(bool _Mute)
	{		
		// Sets every category in turn, then refreshes every live sound once.
		for (int i=0; i<m_CategoryMutes.Length; ++i)
		{
			m_CategoryMutes[i] = _Mute;
		}
		foreach (CCategorizedAudio lAudio in m_CategorizedAudios.Values)
		{
				lAudio.UpdateMute();
		}
	}
	
	//-----------------------
	// FADING
	//-----------------------
	
	/// <summary>
	/// Fades out the audio with the given name and destroys the game object at the end.
	/// </summary>
	/// <param name='_Name'>
	/// _name.
	/// </param>
	/// <param name='_FadeDuration'>
	/// _fade duration in seconds.
	/// </param>
	public void FadeOutAndDestroyGameObject (string _Name, float _FadeDuration)
	{
		CCategorizedAudio lCategorizedAudio = this.GetCategorizedAudio(_Name);
		
		if (lCategorizedAudio != null)
		{
			// fade out
			Fade(lCategorizedAudio, _FadeDuration, FadeType.OUT);
			// Always true here; the audio was already checked above.
			if (lCategorizedAudio != null)
			{
				lCategorizedAudio.m_KeepGameObject = false;
			}
		}
	}
	
	/// <summary>
	/// Fades out the audio with the given name and destroys the game object and the prefab at the end.
	/// </summary>
	/// <param name='_Name'>
	/// _name.
	/// </param>
	/// <param name='_FadeDuration'>
	/// _fade duration in seconds.
	/// </param>
	public void FadeOutAndDestroyGameObjectAndPrefab (string _Name, float _FadeDuration)
	{
		CCategorizedAudio lCategorizedAudio = this.GetCategorizedAudio(_Name);
		
		if (lCategorizedAudio != null)
		{
			// fade out
			Fade(lCategorizedAudio, _FadeDuration, FadeType.OUT);
			if (lCategorizedAudio != null)
			{
				lCategorizedAudio.m_KeepGameObject = false;
				lCategorizedAudio.m_KeepPrefab = false;
			}
		}
	}
	
	private CCategorizedAudio GetCategorizedAudio(string _Name)
	{
		GameObject lAudioGO = GetGameObject(_Name);
		
		if (lAudioGO != null)
		{
			CCategorizedAudio lCategorizedAudio = lAudioGO.GetComponent<CCategorizedAudio>();
			return lCategorizedAudio;
		}
		return null;
	}
	
	/// <summary>
	/// Fade.
	/// </summary>
	/// <param name='_CategorizedAudio'>
	/// _ CCategorized Audio.
	/// </param>
	/// <param name='_FadeDuration'>
	/// _ fade duration.
	/// </param>
	/// <param name='_FadeType'>
	/// _ fade type.
	/// </param>
	public void Fade (CCategorizedAudio _CategorizedAudio, float _FadeDuration, FadeType _FadeType)
	{
		if (_CategorizedAudio == null)
			return;

			// A source that isn't playing is left unchanged, and its keep flags are still cleared
			// by the callers.
			if (_CategorizedAudio.AudioSource.isPlaying == false)
			{
				CDralaviaDebug.LogWarning("CAudioManager.Fade: Cannot fade AudioSource with name: "
					+ _CategorizedAudio.name
					+ "Cause: AudioSource is not playing, muted or volume is 0.", LOGTYPE);
				return;
			}

			_CategorizedAudio.FadingType = _FadeType;
			
			if (_FadeType == FadeType.IN)
			{
				_CategorizedAudio.FadeValue = 0f;
				// Speed is the inverse of duration, for example 0.5 s gives 2 per second. A
				// duration of 0 gives infinity, which does not throw.
				_CategorizedAudio.FadeSpeedPerSecond = 1f / _FadeDuration;
			}
			else if(_FadeType == FadeType.OUT)
			{
				_CategorizedAudio.FadeValue = 1f;
				_CategorizedAudio.FadeSpeedPerSecond = -1f / _FadeDuration;	
			}
	}
	
	/// <summary>
	/// Fade the specified _Name.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	/// <param name='_FadeDuration'>
	/// _ fade duration.
	/// </param>
	/// <param name='_FadeType'>
	/// _ fade type.
	/// </param>
	public void Fade (string _Name, float _FadeDuration, FadeType _FadeType)
	{
		GameObject lSoundGO = GetGameObject(_Name);
		
		if (lSoundGO != null)
		{		
			CCategorizedAudio lCategorizedAudio = lSoundGO.GetComponent<CCategorizedAudio>();			
			
			if (lCategorizedAudio != null)
			{
				Fade(lCategorizedAudio, _FadeDuration, _FadeType);
				return;
			}
		}
		
		CDralaviaDebug.LogWarning("Fade(...) no such sound: " + _Name, LOGTYPE);
	}
	
	//-----------------------
	// DELETE GAME OBJECTS
	//-----------------------
	
	/// <summary>
	/// Destroies the game object with the given name.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	public void DestroyGameObject(string _Name)
	{
		// search in already instantiated sounds
		CCategorizedAudio lCategorizedAudio = null;
		if (m_CategorizedAudios.TryGetValue(_Name, out lCategorizedAudio))
		{
			// Destroy is deferred to the end of the frame, while the map entry is removed at once,
			// so the same name can be loaded again in this frame.
			UnityEngine.Object.Destroy(lCategorizedAudio.gameObject);
			m_CategorizedAudios.Remove(_Name);
			return; // found
		}
		CDralaviaDebug.LogWarning("CAudioManager.DestroyGameObject(...) no gameobject with given name: " + _Name, LOGTYPE);
	}
	
	/// <summary>
	/// Destroies the prefab with the given name.
	/// </summary>
	/// <param name='_Name'>
	/// _ name.
	/// </param>
	public void DestroyPrefab(string _Name)
	{
		GameObject lGameObject = null;
		if (m_AudioPrefabs.TryGetValue(_Name, out lGameObject))
		{
			// Only drops the cached reference; the asset itself is freed later by
			// UnloadUnusedAssets.
			m_AudioPrefabs.Remove(_Name);
			return; // found
		}
		CDralaviaDebug.LogWarning("CAudioManager.DestroyPrefab(...) no prefab-gameobject with given name: " + _Name, LOGTYPE);
	}
	
	#region Update
	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		
		// copy to array for faster access
		if (m_TempCopy.Length < m_CategorizedAudios.Count)
		{
			// Adds 16 spare slots so that small growth does not reallocate every frame.
			m_TempCopy = new CCategorizedAudio[m_CategorizedAudios.Count + 16];
		} 
		
		int i = 0;
		foreach (CCategorizedAudio audio in m_CategorizedAudios.Values)
		{
			m_TempCopy[i] = audio;
			i++;
		}
		
		// The update iterates over a snapshot, so UpdateAudio can change m_CategorizedAudios
		// without breaking enumeration.
		for (int i1 = 0, max = m_CategorizedAudios.Count; i1 < max; ++i1)
		{
			// manual for-loop is faster than foreach
			m_TempCopy[i1].UpdateAudio(aTimeElapsed);
		}
		
		// ducking
		{
			// check if primaries finished in the meantime
			
			List<CCategorizedAudio> lPAudiosFinished = null;
			foreach (CCategorizedAudio lCA in m_DuckingPrimaryAudios)
			{
				// A destroyed or stopped primary counts as finished.
				if (lCA.AudioSource == null || lCA.AudioSource.isPlaying == false)
				{
					if (lPAudiosFinished == null)
						lPAudiosFinished = new List<CCategorizedAudio>(16);
					lPAudiosFinished.Add(lCA);
					if (lCA.AudioSource == null)
						CDralaviaDebug.LogWarning("Update Ducking: AudioSource null", LOGTYPE);
				}
			}
			
			if (lPAudiosFinished != null)
			{
				foreach (CCategorizedAudio lCA in lPAudiosFinished)
				{
					m_DuckingPrimaryAudios.Remove( lCA );
				}
				// trigger fading
				if (lPAudiosFinished.Count > 0 && m_DuckingPrimaryAudios.Count == 0)
				{
					// The fade-in clock starts only when the last primary ends.
					m_DuckingFadeInStartTime = Time.time;
				}
			}
			// update volume
			if (m_DuckingPrimaryAudios.Count == 0)
			{
				// fade in
				float lFadeInElapsed = Time.time - m_DuckingFadeInStartTime;
				
				// Runs while inside the fade window or until the multiplier reaches exactly 1; Min
				// guarantees it gets there. For example, 0.25 s into a 0.5 s fade gives 0.4 + 0.6
				// / 0.5 × 0.25 = 0.7.
				if ((lFadeInElapsed <= m_DuckingFadeInTime) || (m_DuckingCurrentMultiplier != 1f))
				{
					// Every live sound is refreshed, not just the ducked categories; only those
					// categories read the multiplier.
					m_DuckingCurrentMultiplier = Mathf.Min(1f, m_DuckingVolume + (1f - m_DuckingVolume) / m_DuckingFadeInTime * lFadeInElapsed);
					foreach (CCategorizedAudio lCA in m_CategorizedAudios.Values)
					{
						lCA.UpdateVolume();
					}
				}
			}
			else
			{
				// fade out
				float lFadeOutElapsed = Time.time - m_DuckingFadeOutStartTime;
				
				if ((lFadeOutElapsed <= m_DuckingFadeOutTime) || (m_DuckingCurrentMultiplier != m_DuckingVolume))
				{
					// 0.1 s into a 0.2 s fade-out gives 1 − 0.6 / 0.2 × 0.1 = 0.7, and Max holds
					// it at 0.4 from there on.
					m_DuckingCurrentMultiplier = Mathf.Max(m_DuckingVolume, 1f - (1f - m_DuckingVolume) / m_DuckingFadeOutTime * lFadeOutElapsed);
					foreach (CCategorizedAudio lCA in m_CategorizedAudios.Values)
					{
						lCA.UpdateVolume();
					}
				}
			}
		}
	}
	#endregion
}
