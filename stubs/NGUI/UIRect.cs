// Stand-in for NGUI (UIRect): a widget rectangle with its four anchors, each offset by an
// absolute number of pixels.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();
}
