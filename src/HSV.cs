using UnityEngine;

/** 
 * @file HSV.cs
 * @brief A colour as hue (degrees, any value, wrapped when converted), saturation and value (0 to 1).
 */
public struct HSV {

    ///< The hue in degrees
    public float H;

    ///< The saturation, 0 to 1
    public float S;

    ///< The value, 0 to 1
    public float V;

    /** 
     * @brief Constructor
     * @param[in] h The hue in degrees
     * @param[in] s The saturation
     * @param[in] v The value
     */
    public HSV(float h, float s, float v) {
        H = h;
        S = s;
        V = v;
    }

    /**
     * @brief Converts to an opaque RGB colour; the hue wraps into 0..360 (also below 0), S and V are clamped to 0..1
     * @return The colour
     */
    public Color ToColor() {
        float hue = ((H % 360.0f) + 360.0f) % 360.0f;
        // A grey's hue from GetHue can be NaN; any hue gives the same grey.
        if(float.IsNaN(hue)) {
            hue = 0.0f;
        }
        float value = Mathf.Clamp01(V);
        float chroma = value * Mathf.Clamp01(S);
        float sector = hue / 60.0f;
        float x = chroma * (1.0f - Mathf.Abs(sector % 2.0f - 1.0f));
        float m = value - chroma;

        // Sector 6 (a hue that rounded up to 360) is red again.
        switch((int)sector % 6) {
            case 0: return new Color(chroma + m, x + m, m, 1.0f);
            case 1: return new Color(x + m, chroma + m, m, 1.0f);
            case 2: return new Color(m, chroma + m, x + m, 1.0f);
            case 3: return new Color(m, x + m, chroma + m, 1.0f);
            case 4: return new Color(x + m, m, chroma + m, 1.0f);
            default: return new Color(chroma + m, m, x + m, 1.0f);
        }
    }
}
