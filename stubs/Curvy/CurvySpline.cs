// Stand-in for Curvy 1.x (CurvySpline): a Catmull-Rom spline through its control point children
// (CurvySplineSegment), in child order. The curve is cached in the spline's local space, so it
// follows the spline's transform; tf runs 0..1 over the segments, clamped.
using System.Collections.Generic;
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
    const int SAMPLES = 16;  // chords a segment for the length tables

    /// <summary>When true, the curve is rebuilt whenever a control point has moved.</summary>
    public bool AutoRefresh = true;

    Vector3[] m_points;      // control points, spline-local
    float[] m_distances;     // distance at each sample, SAMPLES per segment

    public List<CurvySplineSegment> ControlPoints
    {
        get { return new List<CurvySplineSegment>(GetComponentsInChildren<CurvySplineSegment>(true)); }
    }

    public float Length { get { Refresh(false); return m_distances[m_distances.Length - 1]; } }

    /// <summary>Appends a control point as the spline's last child, at the spline's position.</summary>
    public CurvySplineSegment Add()
    {
        GameObject go = new GameObject("CP" + ControlPoints.Count.ToString("D4"));
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        return go.AddComponent<CurvySplineSegment>();
    }

    public void RefreshImmediately()
    {
        Refresh(true);
    }

    /// <summary>World position at tf (0 = first control point, 1 = last).</summary>
    public Vector3 Interpolate(float tf)
    {
        Refresh(false);
        int segment;
        float t = Locate(tf, out segment);
        return transform.TransformPoint(Point(segment, t));
    }

    /// <summary>Distance along the curve to tf; Length from tf 1 on.</summary>
    public float TFToDistance(float tf)
    {
        Refresh(false);
        int segment;
        float t = Locate(tf, out segment) * SAMPLES;
        int i = Mathf.Min(segment * SAMPLES + (int)t, m_distances.Length - 1);
        if (i == m_distances.Length - 1)
            return m_distances[i];
        return m_distances[i] + (m_distances[i + 1] - m_distances[i]) * (t - (int)t);
    }

    float Locate(float tf, out int segment)
    {
        int count = Mathf.Max(m_points.Length - 1, 1);
        float f = Mathf.Clamp01(tf) * count;
        segment = Mathf.Min((int)f, count - 1);
        return f - segment;
    }

    void Refresh(bool force)
    {
        if (!force && m_points != null && !AutoRefresh)
            return;
        List<CurvySplineSegment> cps = ControlPoints;
        Vector3[] points = new Vector3[cps.Count];
        bool moved = m_points == null || m_points.Length != points.Length;
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = cps[i].transform.localPosition;
            moved = moved || (points[i] - m_points[i]).magnitude > 1e-6f;
        }
        if (!force && !moved)
            return;
        // New arrays each time: a clone made by Instantiate may share the old ones.
        m_points = points;
        int segments = Mathf.Max(points.Length - 1, 0);
        float[] distances = new float[segments * SAMPLES + 1];
        Vector3 last = points.Length > 0 ? points[0] : Vector3.zero;
        for (int i = 1; i < distances.Length; i++)
        {
            Vector3 p = Point((i - 1) / SAMPLES, (float)((i - 1) % SAMPLES + 1) / SAMPLES);
            distances[i] = distances[i - 1] + (p - last).magnitude;
            last = p;
        }
        m_distances = distances;
    }

    // Catmull-Rom on segment s (control points s..s+1); the end points stand in for missing neighbours.
    Vector3 Point(int s, float t)
    {
        int n = m_points.Length;
        if (n == 0)
            return Vector3.zero;
        if (n == 1)
            return m_points[0];
        Vector3 p0 = m_points[Mathf.Max(s - 1, 0)], p1 = m_points[s], p2 = m_points[s + 1], p3 = m_points[Mathf.Min(s + 2, n - 1)];
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
