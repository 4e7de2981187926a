// Stand-in for ProFlare (the lens-flare component): the tint the game sets each frame. Nothing is
// drawn here, so the tint is only held.
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public Color GlobalTintColor = new Color(1, 1, 1, 1);
}
