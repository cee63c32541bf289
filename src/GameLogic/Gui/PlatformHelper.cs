/*
 * Reports whether the platform is Android or iPhone, and the device identifier.
 */
using UnityEngine;

namespace GameLogic
{
	public static class PlatformHelper
	{
		public static bool IsMobile()
		{
			return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		}

		public static string GetDeviceId()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}
}
