/*
 * Holds one layout name for ObstacleLayoutSequence.Setup to copy.
 */
using UnityEngine;

public class ObstacleLayoutSequenceEditorEntry : MonoBehaviour 
{
    public string LayoutName = string.Empty;
}
