using UnityEngine;

/// <summary>
/// The saved game data, kept in PlayerPrefs so it outlives the program: the automatic game services
/// sign-in, the device rating EquivalentDevice worked out, and the stats' bests and totals.
/// </summary>
public class GameDataController : MonoBehaviour
{
    private const string AUTO_SIGN_IN_KEY = "AutoGameServicesSignIn";
    private const string DEVICE_KEY = "EquivalentDevice";
    private const string BEST_CLASSIC_TIME_KEY = "BestClassicTime";
    private const string BEST_CLASSIC_GATES_KEY = "BestClassicGates";
    private const string BEST_RUSH_GATES_KEY = "BestRushGates";
    private const string TOTAL_GATES_KEY = "TotalGates";

    /// <summary>
    /// Set on a game services sign-in and cleared on sign-out, so the next launch signs in by
    /// itself only when the player was signed in.
    /// </summary>
    public bool AutoGameServicesSignIn
    {
        get
        {
            return PlayerPrefs.GetInt(AUTO_SIGN_IN_KEY, 0) == 1;
        }
        set
        {
            SetInt(AUTO_SIGN_IN_KEY, value ? 1 : 0);
        }
    }

    public float BestClassicTime
    {
        get
        {
            return PlayerPrefs.GetFloat(BEST_CLASSIC_TIME_KEY, 0f);
        }
        set
        {
            PlayerPrefs.SetFloat(BEST_CLASSIC_TIME_KEY, value);
            PlayerPrefs.Save();
        }
    }

    public int BestClassicGates
    {
        get
        {
            return PlayerPrefs.GetInt(BEST_CLASSIC_GATES_KEY, 0);
        }
        set
        {
            SetInt(BEST_CLASSIC_GATES_KEY, value);
        }
    }

    public int BestRushGates
    {
        get
        {
            return PlayerPrefs.GetInt(BEST_RUSH_GATES_KEY, 0);
        }
        set
        {
            SetInt(BEST_RUSH_GATES_KEY, value);
        }
    }

    public int TotalGates
    {
        get
        {
            return PlayerPrefs.GetInt(TOTAL_GATES_KEY, 0);
        }
        set
        {
            SetInt(TOTAL_GATES_KEY, value);
        }
    }

    /// <summary>
    /// The saved device rating; NONE until EquivalentDevice has saved one.
    /// </summary>
    public EquivalentDevice.DEVICE GetDevice()
    {
        return (EquivalentDevice.DEVICE)PlayerPrefs.GetInt(DEVICE_KEY, (int)EquivalentDevice.DEVICE.NONE);
    }

    public void SetDevice(EquivalentDevice.DEVICE device)
    {
        SetInt(DEVICE_KEY, (int)device);
    }

    private void SetInt(string key, int value)
    {
        // Saved at once, so a value survives the program being killed.
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
