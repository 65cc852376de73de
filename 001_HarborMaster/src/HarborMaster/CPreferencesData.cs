/*
 * Holds player preference flags, a profile picture id and shop-unlock ids, and copies them to and
 * from CSerializedPreferences.
 */
using System;

namespace HarborMaster
{
	public class CPreferencesData
	{
		public bool MusicMuted;
		public bool SoundMuted;
		public bool AmbientMuted;
		public bool DisableRating;
		public int ProfilePicId;
		private int[] m_NewShopUnlocks = new int[0];

		public CPreferencesData()
		{
		}

		public int[] NewShopUnlocks
		{
			get{return m_NewShopUnlocks;}
			set{m_NewShopUnlocks = value;}
		}

		/// <summary>
		/// Only the unlock list is reset, and the mute flags, DisableRating and ProfilePicId keep
		/// their values.
		/// </summary>
		public void Clear()
		{
			NewShopUnlocks = new int[0];
		}

		public CSerializedPreferences Serialize()
		{
			CSerializedPreferences result = new CSerializedPreferences();
			result.musicMuted = MusicMuted;
			result.soundMuted = SoundMuted;
			result.ambientMuted = AmbientMuted;
			result.disableRating = DisableRating;
			// The array is copied, so later edits to NewShopUnlocks do not change the serialized
			// snapshot.
			result.newShopUnlocks = new int[NewShopUnlocks.Length];
			Array.Copy(NewShopUnlocks, result.newShopUnlocks, NewShopUnlocks.Length);
			result.profilePicId = ProfilePicId;
			return result;
		}

		public void DeSerialize(CSerializedPreferences _data)
		{
			MusicMuted = _data.musicMuted;
			SoundMuted = _data.soundMuted;
			AmbientMuted = _data.ambientMuted;
			DisableRating = _data.disableRating;

			// The incoming array is copied as well, so this object does not share it with the
			// serialized data.
			NewShopUnlocks = new int[_data.newShopUnlocks.Length];
			Array.Copy(_data.newShopUnlocks, NewShopUnlocks, _data.newShopUnlocks.Length);

			ProfilePicId = _data.profilePicId;
		}
	}
}
