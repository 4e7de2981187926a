/*
 * On Android TV, Awake shifts every anchor edge of Widget by OffsetX horizontally and OffsetY
 * vertically, once.
 */
using UnityEngine;

public class AnchorOffsetTV : MonoBehaviour 
{
	public UIRect Widget;
	public int OffsetX;
	public int OffsetY;
	
	void Awake () 
	{
		if(AndroidTV.IsCurrentPlatform())
		{
			Widget.leftAnchor.absolute += OffsetX;
			Widget.rightAnchor.absolute += OffsetX;
			Widget.bottomAnchor.absolute += OffsetY;
			Widget.topAnchor.absolute += OffsetY;
		}
	}
}
