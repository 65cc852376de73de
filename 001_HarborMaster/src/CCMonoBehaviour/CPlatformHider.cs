/*
 * Deactivates its GameObject at Start when the category of the running platform is one of the
 * flags chosen in PlatformToHide. QueryCurrentPlatform sorts each listed RuntimePlatform into
 * exactly one category and returns PlatformType.None for any other platform.
 */
using UnityEngine;

namespace CCMonoBehaviour
{
	public class CPlatformHider : MonoBehaviour
	{
		[EnumFlags]
		public PlatformType PlatformToHide;

		void Start()
		{
			PlatformType curPlatform = QueryCurrentPlatform();
			// A bitwise test, so one component can hide on several categories at once, for example
			// Mobile and Web together.
			if ((curPlatform & PlatformToHide) != 0)
			{
				gameObject.SetActive(false);
			}
		}

		public static PlatformType QueryCurrentPlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.Android:
				case RuntimePlatform.MetroPlayerX86:
				case RuntimePlatform.MetroPlayerX64:
				case RuntimePlatform.MetroPlayerARM:
				case RuntimePlatform.WP8Player:
				case RuntimePlatform.BB10Player:
				case RuntimePlatform.TizenPlayer:
					return PlatformType.Mobile;

				case RuntimePlatform.OSXWebPlayer:
				case RuntimePlatform.WindowsWebPlayer:
				case RuntimePlatform.SamsungTVPlayer:
					return PlatformType.Web;

				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.OSXDashboardPlayer:
				case RuntimePlatform.LinuxPlayer:
					return PlatformType.Standalone;

				case RuntimePlatform.OSXEditor:
				case RuntimePlatform.WindowsEditor:
					return PlatformType.Editor;

				case RuntimePlatform.PS3:
				case RuntimePlatform.XBOX360:
				case RuntimePlatform.PSP2:
				case RuntimePlatform.PS4:
				case RuntimePlatform.XboxOne:
					return PlatformType.Console;

				default:
					return PlatformType.None;
			}
		}
	}
}
