// Stand-in setting, not plugin API: what the device's sign-in services answer, set by the host
// (--signin-refused). Read by the Google Play, Amazon GameCircle and Game Center stand-ins.

/// <summary>How the device's game-services sign-in behaves.</summary>
public static class GameServicesDevice
{
	/// <summary>True: the player refuses to sign in, so every connection attempt fails.</summary>
	public static bool SignInRefused;
}
