/*
 * Serializable record of where an obstacle sits: a parent transform plus a local position and
 * rotation, and a centred flag. Its values are fixed when it is constructed and exposed as
 * read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class ObstacleLocator 
{
    [SerializeField] private Transform m_parentTransform;
    [SerializeField] private Vector3 m_position = Vector3.zero;
    [SerializeField] private Quaternion m_rotation = Quaternion.identity; 
    [SerializeField] private bool m_centred; 

    public ObstacleLocator(Transform parentTransform, Vector3 position, Quaternion rotation, bool centred) 
    {
        m_parentTransform = parentTransform;
        m_position = position;
        m_rotation = rotation;
        m_centred = centred;
    }

    /// <summary>
    /// Takes the tile's parent and the tile's local position and rotation, so the location is
    /// relative to that parent, not to the tile itself.
    /// </summary>
    public ObstacleLocator(GameObject tileObj, bool centred) 
    {
        m_parentTransform = tileObj.transform.parent;
        m_position = tileObj.transform.localPosition;
        m_rotation = tileObj.transform.localRotation;
        m_centred = centred;
    }

    public Transform ParentTransform { get { return m_parentTransform; } }
    public Vector3 Position { get { return m_position; } }
    public Quaternion Rotation { get { return m_rotation; } }
    public bool Centred { get { return m_centred; } }
}
