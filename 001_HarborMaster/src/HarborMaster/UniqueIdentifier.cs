using UnityEngine;

namespace HarborMaster
{
	/// <summary>
	/// The identifier of this device (SystemInfo.deviceUniqueIdentifier), optionally hashed with a
	/// salt so the raw device id is not sent.
	/// </summary>
	public class UniqueIdentifier
	{
		private static UniqueIdentifier s_Instance;

		public static UniqueIdentifier Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = new UniqueIdentifier();
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// With _bHashed the MD5 of the device id followed by _Salt, otherwise the device id.
		/// </summary>
		public string GetUniqueDeviceIdentifier(bool _bHashed, string _Salt)
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			return _bHashed ? CMiscUtils.MD5(deviceId + _Salt) : deviceId;
		}
	}
}
