// Stand-in for Curvy 1.x (CurvySplineSegment): a control point of a CurvySpline, a child
// GameObject whose position the curve passes through.
using UnityEngine;

public class CurvySplineSegment : MonoBehaviour
{
}
