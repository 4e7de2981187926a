// Stand-in for NGUI (UIButton): a clickable object whose onClick handlers run when it is clicked
// (the host finds a shown button by its gameObject name and runs EventDelegate.Execute(onClick)).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
}
