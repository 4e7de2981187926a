using System.Collections.Generic;
using UnityEngine;

public static class CurvySplineExtension
{
	/// <summary>
	/// The section's end control point, read from the control point list, so it also works on
	/// splines that are disabled and no longer refreshed.
	/// </summary>
	public static CurvySplineSegment LastControlPoint(this CurvySpline spline)
	{
		List<CurvySplineSegment> points = spline.ControlPoints;
		return points[points.Count - 1];
	}

	/// <summary>
	/// The point on the centre line at tf (0 to 1, uniform per segment as in Curvy), between the live
	/// transforms of the two control points around it.
	/// </summary>
	public static Vector3 PositionFromControlPoints(CurvySpline spline, float tf)
	{
		List<CurvySplineSegment> points = spline.ControlPoints;
		float local;
		int index = SegmentIndex(points.Count, tf, out local);
		if (index < 0)
		{
			return points[0].transform.position;
		}
		return Vector3.Lerp(points[index].transform.position, points[index + 1].transform.position, local);
	}

	/// <summary>
	/// The orientation at tf, blended between the rotations of the two control points around it.
	/// </summary>
	public static Quaternion OrientationFromControlPoints(CurvySpline spline, float tf)
	{
		List<CurvySplineSegment> points = spline.ControlPoints;
		float local;
		int index = SegmentIndex(points.Count, tf, out local);
		if (index < 0)
		{
			return points[0].transform.rotation;
		}
		return Quaternion.Slerp(points[index].transform.rotation, points[index + 1].transform.rotation, local);
	}

	/// <summary>
	/// The index of the segment's first control point at tf (clamped to 0..1) and the fraction
	/// along it; -1 when there are fewer than two control points.
	/// </summary>
	private static int SegmentIndex(int controlPoints, float tf, out float local)
	{
		int segments = controlPoints - 1;
		float position = Mathf.Clamp01(tf) * segments;
		int index = Mathf.Min((int)position, segments - 1);
		local = position - index;
		return index;
	}
}
