// Stand-in for NGUI (EventDelegate): a callback held in a handler list, such as UIButton.onClick.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_call;

    public EventDelegate(Callback call)
    {
        m_call = call;
    }

    /// <summary>Adds the callback unless the list already holds it.</summary>
    public static void Add(List<EventDelegate> list, Callback call)
    {
        if (!list.Exists(d => d.m_call == call))
            list.Add(new EventDelegate(call));
    }

    /// <summary>Runs every handler in the list, in order (a handler may change the list).</summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
        {
            if (del.m_call != null)
                del.m_call();
        }
    }
}
