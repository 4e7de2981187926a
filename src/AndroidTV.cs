using UnityEngine;

public static class AndroidTV
{
	/// <summary>
	/// True on an Android device that is a TV (a console-type device), so widgets keep to the TV's
	/// safe area.
	/// </summary>
	public static bool IsCurrentPlatform()
	{
		return Application.platform == RuntimePlatform.Android && SystemInfo.deviceType == DeviceType.Console;
	}
}
