// Stand-in for Stan's Assets "Android Native" GooglePlayConnection (Google Play Games sign-in)
// with GPConnectionState, GooglePlayConnectionResult and GP_ConnectionResultCode. Connecting
// succeeds at once unless GameServicesDevice.SignInRefused; as in the plugin, the state change
// fires "player_connected" or "player_disconnected", then "connection_result_received" follows.

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

/// <summary>The plugin's values: success is 0, a sign-in the player did not complete is 4.</summary>
public enum GP_ConnectionResultCode { SUCCESS = 0, SIGN_IN_REQUIRED = 4 }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state { get; private set; }

	public void connect()
	{
		if(state == GPConnectionState.STATE_CONNECTED) return;
		GooglePlayConnectionResult result = new GooglePlayConnectionResult();
		result.code = GameServicesDevice.SignInRefused ? GP_ConnectionResultCode.SIGN_IN_REQUIRED : GP_ConnectionResultCode.SUCCESS;
		SetState(result.code == GP_ConnectionResultCode.SUCCESS ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED);
		dispatch("connection_result_received", result);
	}

	public void disconnect()
	{
		SetState(GPConnectionState.STATE_DISCONNECTED);
	}

	private void SetState(GPConnectionState newState)
	{
		state = newState;
		dispatch(newState == GPConnectionState.STATE_CONNECTED ? "player_connected" : "player_disconnected", null);
	}
}
