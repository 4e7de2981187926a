// Stand-in for NGUI (UIWidget): the base of every drawn widget. It is "shown" while its
// gameObject is active in the hierarchy.
public class UIWidget : UIRect
{
}
