/*
 * Stores a local position and rotation relative to a parent transform, serializable for the Unity
 * Inspector, and places GameObjects at that spot.
 */
using UnityEngine;

[System.Serializable]
public class Locator
{
    [SerializeField]
    private Transform m_parentTransform;
    [SerializeField]
    private Vector3 m_localPosition = Vector3.zero;
    [SerializeField]
    private Quaternion m_localRotation = Quaternion.identity;

    public Locator(Vector3 localPosition, Quaternion localRotation, Transform parentTransform)
    {
        m_localPosition = localPosition;
        m_localRotation = localRotation;
        m_parentTransform = parentTransform;
    }

    public Locator(Transform transform) : this(transform.localPosition, transform.localRotation, transform.parent)
    {}

    public Locator(GameObject obj) : this(obj.transform)
    {}

    public Vector3 LocalPosition { get { return m_localPosition; } }
    /// <summary>
    /// Applies the parent's full position, rotation and scale to the stored offset.
    /// </summary>
    public Vector3 WorldPosition { get { return m_parentTransform.TransformPoint(m_localPosition); } }
    public Quaternion LocalRotation { get { return m_localRotation; } }

    public Transform ParentTransform
    { get { return m_parentTransform; } }

    public void Locate(GameObject toLocate)
    {
        // Reparents first, so the local values that follow are relative to the new parent and the
        // object keeps following it.
        toLocate.transform.parent = m_parentTransform;
        toLocate.transform.localPosition = m_localPosition;
        toLocate.transform.localRotation = m_localRotation;
    }

    public void LocateWorld(GameObject toLocate)
    {
        // Adds the offset without rotating or scaling it by the parent, and does not reparent.
        // With the parent at the origin turned 90° about y and offset (1, 0, 0), this gives (1, 0,
        // 0), while WorldPosition gives (0, 0, -1).
        toLocate.transform.position = m_parentTransform.position + m_localPosition;
        toLocate.transform.rotation = m_parentTransform.rotation * m_localRotation;
    }
}
