/*
 * Converts Unity Color values to 0–255 integer channels and to hue, saturation and value, and
 * shifts saturation or hue by converting to HSV and back. ToHSV takes saturation and value from
 * the truncated integer channels of ToRGBA, but hue from GetHue on the original float channels.
 * GetHue picks one of six sextant formulas by channel order, giving degrees from 0 up to, but not
 * including, 360.
 */
using System;
using UnityEngine;

public struct RGBA
{
    public int R;
    public int G;
    public int B;
    public int A;

    public RGBA(int r, int g, int b, int a = 255)
    {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    public Color ToColor()
    {
        // Each 0–255 channel is scaled back to Unity's 0–1 range, so (255, 128, 0) gives about (1,
        // 0.502, 0).
        return new Color(R / 255f, G / 255f, B / 255f, A / 255f);
    }
}

public static class ColorExtension
{
    public static HSV ToHSV(this Color color)
    {
        RGBA rgba = ToRGBA(color);
        int max = Mathf.Max(rgba.R, Math.Max(rgba.G, rgba.B));
        int min = Mathf.Min(rgba.R, Math.Min(rgba.G, rgba.B));

        float hue = GetHue(color);
        // For (200, 100, 50), max 200 and min 50 give 1 - 50/200 = 0.75. Black gives 0 here
        // instead of dividing by zero.
        float saturation = (max == 0) ? 0 : (1f - (1f * min / max));
        float value = max / 255f;
        return new HSV(hue, saturation, value);
    }

    public static RGBA ToRGBA(this Color color)
    {
        // The cast truncates rather than rounds, so 0.999 * 255 = 254.7 becomes 254.
        return new RGBA((int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), (int)(color.a * 255));
    }

    public static float GetHue(this Color colour)
    {
        float hue = 0f;

        // White, black and every grey (equal channels) skip the branches and keep hue 0; the
        // branches would divide 0 by 0.
        if(colour.r != colour.g || colour.g != colour.b)
        {
            if(colour.r >= colour.g && colour.g >= colour.b)
            {
                // Red through yellow covers 0–60: (1, 0.5, 0) gives 60 * 0.5 / 1 = 30.
                hue = 60f * (colour.g - colour.b) / (colour.r - colour.b);
            }
            else if(colour.g > colour.r && colour.r >= colour.b)
            {
                hue = 60f * (2f - (colour.r - colour.b) / (colour.g - colour.b));
            }
            else if(colour.g >= colour.b && colour.b > colour.r)
            {
                hue = 60f * (2f + (colour.b - colour.r) / (colour.g - colour.r));
            }
            else if(colour.b > colour.g && colour.g > colour.r)
            {
                hue = 60f * (4f - (colour.g - colour.r) / (colour.b - colour.r));
            }
            else if(colour.b > colour.r && colour.r >= colour.g)
            {
                hue = 60f * (4f + (colour.r - colour.g) / (colour.b - colour.g));
            }
            else if(colour.r >= colour.b && colour.b > colour.g)
            {
                hue = 60f * (6f - (colour.b - colour.g) / (colour.r - colour.g));
            }
        }

        return hue;
    }

    public static Color ModifySaturation(this Color colour, float saturationChange)
    {
        HSV hsv = colour.ToHSV();
        // The result is clamped to 0–1, so 0.8 + 0.5 gives 1.
        hsv.S = Mathf.Clamp01(hsv.S + saturationChange);

        return hsv.ToColor();
    }

    public static Color ModifyHue(this Color colour, float hueChange)
    {
        HSV hsv = colour.ToHSV();
        // Wraps the sum past 360, so 350 + 20 gives 10.
        hsv.H = (hsv.H + hueChange) % 360;

        return hsv.ToColor();
    }
}
