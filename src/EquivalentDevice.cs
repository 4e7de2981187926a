using UnityEngine;

/** 
 * @file EquivalentDevice.cs
 * @brief Rates the running device as an equivalent iPhone: saved, else detected from the model or memory, and lowered in play when frames are slow.
 */
public static class EquivalentDevice {

    ///< The reference devices, weakest to strongest; NONE means nothing rated or saved
    public enum DEVICE { NONE = -1, IPHONE3GS, IPHONE4, IPHONE4S, IPHONE5, IPHONE5S, IPHONE6, IPHONE6S }

    ///< The iOS model families detected by model name, e.g. "iPhone4,1"
    private static readonly string[] IOS_FAMILIES = { "iPhone", "iPad", "iPod" };

    ///< The rating of each family's model number (before the comma); the last entry serves every later model
    private static readonly DEVICE[][] IOS_DEVICES = {
        new DEVICE[] { DEVICE.IPHONE3GS, DEVICE.IPHONE3GS, DEVICE.IPHONE3GS, DEVICE.IPHONE4, DEVICE.IPHONE4S, DEVICE.IPHONE5, DEVICE.IPHONE5S, DEVICE.IPHONE6, DEVICE.IPHONE6S },
        new DEVICE[] { DEVICE.IPHONE3GS, DEVICE.IPHONE4, DEVICE.IPHONE4S, DEVICE.IPHONE4S, DEVICE.IPHONE5S, DEVICE.IPHONE6, DEVICE.IPHONE6S },
        new DEVICE[] { DEVICE.IPHONE3GS, DEVICE.IPHONE3GS, DEVICE.IPHONE3GS, DEVICE.IPHONE3GS, DEVICE.IPHONE4, DEVICE.IPHONE4S, DEVICE.IPHONE4S, DEVICE.IPHONE6 }
    };

    ///< Memory sizes (MB) below which a device is rated IPHONE3GS, IPHONE4 ... IPHONE6; at or above the last, IPHONE6S
    private static readonly int[] MEMORY_LIMITS = { 400, 700, 1000, 1500, 2000, 3000 };

    ///< The play time over which frame times are averaged
    public const float SLOW_FRAME_WINDOW = 3.0f;

    ///< Slow means an average frame rate below this part of the target rate (45 of 60)
    public const float SLOW_FRAME_FRACTION = 0.75f;

    ///< The rating given to a device found slow in play, the first below IPHONE5 (30 frames a second)
    public const DEVICE SLOW_DEVICE = DEVICE.IPHONE4S;

    ///< The saved rating getter and setter
    private static System.Func<DEVICE> m_getSaved;
    private static System.Action<DEVICE> m_setSaved;

    ///< The rating in use, NONE until first read
    private static DEVICE m_device = DEVICE.NONE;

    ///< The unscaled time and frames measured in the current window
    private static float m_windowTime;
    private static int m_windowFrames;

    /**
     * @brief Sets where the rating is saved, and rates again from the saved value
     * @param[in] getSaved Returns the saved rating, NONE when nothing is saved
     * @param[in] setSaved Saves a rating
     */
    public static void SetSavedDeviceFunctions(System.Func<DEVICE> getSaved, System.Action<DEVICE> setSaved) {
        m_getSaved = getSaved;
        m_setSaved = setSaved;
        m_device = DEVICE.NONE;
        m_windowTime = 0.0f;
        m_windowFrames = 0;
    }

    /**
     * @brief Queries if the device is rated strictly below a reference device
     * @param[in] device The reference device
     * @return True if worse
     */
    public static bool DeviceIsWorseThan(DEVICE device) {
        if(m_device == DEVICE.NONE) {
            Rate();
        }
        return m_device < device;
    }

    /**
     * @brief Measures frame times in play; a window of slow frames lowers the rating below IPHONE5 and saves it
     * @param[in] deltaTime The scaled frame time, 0 while paused (paused frames are not measured)
     */
    public static void Update(float deltaTime) {
        if(deltaTime <= 0.0f || DeviceIsWorseThan(DEVICE.IPHONE5)) {
            return;
        }
        m_windowTime += Time.unscaledDeltaTime;
        m_windowFrames += 1;

        if(m_windowTime >= SLOW_FRAME_WINDOW) {
            float targetRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60.0f;
            if(m_windowFrames / m_windowTime < targetRate * SLOW_FRAME_FRACTION) {
                DEBUG.LOG("Slow frames (" + (m_windowFrames / m_windowTime).ToString("0.0") + " fps), device rated " + SLOW_DEVICE);
                Save(SLOW_DEVICE);
            }
            m_windowTime = 0.0f;
            m_windowFrames = 0;
        }
    }

    /**
     * @brief Rates the device from the saved value, else by detection, saving what is detected
     */
    private static void Rate() {
        DEVICE saved = m_getSaved != null ? m_getSaved() : DEVICE.NONE;
        if(saved != DEVICE.NONE) {
            m_device = saved;
        }
        else {
            Save(Detect());
        }
    }

    /**
     * @brief Uses and saves a rating
     * @param[in] device The rating
     */
    private static void Save(DEVICE device) {
        m_device = device;
        if(m_setSaved != null) {
            m_setSaved(device);
        }
    }

    /**
     * @brief Detects the rating: an iOS model name by its model number, anything else by its memory size
     * @return The rating
     */
    private static DEVICE Detect() {
        string model = SystemInfo.deviceModel ?? string.Empty;
        if(Application.platform == RuntimePlatform.IPhonePlayer) {
            for(int family = 0; family < IOS_FAMILIES.Length; ++family) {
                int number;
                if(model.StartsWith(IOS_FAMILIES[family]) && int.TryParse(model.Substring(IOS_FAMILIES[family].Length).Split(',')[0], out number)) {
                    DEVICE[] devices = IOS_DEVICES[family];
                    return devices[Mathf.Clamp(number, 0, devices.Length - 1)];
                }
            }
        }

        int memory = SystemInfo.systemMemorySize;
        for(int i = 0; i < MEMORY_LIMITS.Length; ++i) {
            if(memory < MEMORY_LIMITS[i]) {
                return (DEVICE)i;
            }
        }
        return DEVICE.IPHONE6S;
    }
}
