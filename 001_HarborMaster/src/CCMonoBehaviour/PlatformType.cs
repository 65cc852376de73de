/*
 * Platform bit flags; each value is a distinct power of two, so several platforms combine with OR,
 * and None is zero.
 */
using UnityEngine;

using Dralavia;
using Dralavia.Logging;

namespace CCMonoBehaviour
{
	[System.Flags]
	public enum PlatformType
	{
		None = 0x00,
		Editor = 0x01,
		Web = 0x02,
		Mobile = 0x04,
		Standalone = 0x08,
		Console = 0x10,
	}
}
