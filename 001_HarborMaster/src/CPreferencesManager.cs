using System;
using System.Collections.Generic;

using HarborMaster;
using Dralavia.Utils;

/// <summary>
/// The player's settings (sound and music muting, rating prompt, profile picture, new shop
/// unlocks), kept in the savegame category PREFERENCES. A change is applied to the audio manager
/// where it concerns sound and synced to the game service in the next update.
/// </summary>
public class CPreferencesManager : CSerializableManagerBase
{
	private static CPreferencesManager s_Instance;

	private CPreferencesData m_Data = new CPreferencesData();
	private bool m_bDirty;

	/// <summary>
	/// Called with the new picture id when the profile picture changes.
	/// </summary>
	public CDralaviaGenericDelegate<Action<int>> ProfilePicChanged;

	public static CPreferencesManager Instance
	{
		get { return s_Instance; }
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	public bool MusicMuted
	{
		get { return m_Data.MusicMuted; }
		set
		{
			m_Data.MusicMuted = value;
			ApplyAudio();
			m_bDirty = true;
		}
	}

	public bool SoundMuted
	{
		get { return m_Data.SoundMuted; }
		set
		{
			m_Data.SoundMuted = value;
			ApplyAudio();
			m_bDirty = true;
		}
	}

	public bool AmbientMuted
	{
		get { return m_Data.AmbientMuted; }
		set
		{
			m_Data.AmbientMuted = value;
			m_bDirty = true;
		}
	}

	public bool DisableRating
	{
		get { return m_Data.DisableRating; }
		set
		{
			m_Data.DisableRating = value;
			m_bDirty = true;
		}
	}

	public int ProfilePicId
	{
		get { return m_Data.ProfilePicId; }
		set
		{
			if (m_Data.ProfilePicId == value)
			{
				return;
			}
			m_Data.ProfilePicId = value;
			m_bDirty = true;
			if (ProfilePicChanged != null && ProfilePicChanged.Valid)
			{
				ProfilePicChanged.Invoke(value);
			}
		}
	}

	public int[] NewShopUnlocks
	{
		get { return m_Data.NewShopUnlocks; }
		set
		{
			m_Data.NewShopUnlocks = value;
			m_bDirty = true;
		}
	}

	/// <summary>
	/// The profile pictures the player may choose from: the Globals IntSet "ProfilePicIds".
	/// </summary>
	public ICollection<int> AvailableProfilePicIds
	{
		get { return CStaticDataManager.Instance.GetValue<CWeightedIntSet>("ProfilePicIds").Elements; }
	}

	public void Clear()
	{
		m_Data.Clear();
		m_bDirty = false;
	}

	private void ApplyAudio()
	{
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.SetCategoryMute(AudioCategory.MUSIC, m_Data.MusicMuted);
			CAudioManager.Instance.SetCategoryMute(AudioCategory.SOUND, m_Data.SoundMuted);
		}
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);
		if (m_bDirty)
		{
			m_bDirty = false;
			CGameServiceManager.Instance.SyncData(ESerializedEntityCategory.PREFERENCES, m_Data.Serialize());
		}
	}

	public override CSerializedEntityListContainer Serialize()
	{
		CSerializedEntityListContainer container = new CSerializedEntityListContainer();
		container.AddEntity(ESerializedEntityCategory.PREFERENCES, m_Data.Serialize());
		return container;
	}

	public override void OnDeSerialize(CSerializedEntityListContainer _container)
	{
		Clear();
		CSerializedEntityList list = _container.GetEntityListOrNull(ESerializedEntityCategory.PREFERENCES);
		if (list != null && list.Count > 0)
		{
			m_Data.DeSerialize((CSerializedPreferences)list[0]);
		}
		ApplyAudio();
	}
}
