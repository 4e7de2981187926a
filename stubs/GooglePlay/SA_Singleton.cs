// Stand-in for Stan's Assets "Android Native" SA_Singleton<T> and its UnionAssets.FLE event
// dispatcher (addEventListener / dispatch, CEvent). A plain object rather than a MonoBehaviour:
// the stand-in's services answer without waiting for a frame (see ServiceAccount.Answer).
using System;
using System.Collections.Generic;

namespace UnionAssets.FLE
{
	/// <summary>An event as delivered to a data listener.</summary>
	public class CEvent
	{
		public object data { get; private set; }

		public CEvent(object data)
		{
			this.data = data;
		}
	}
}

/// <summary>The plugin's singleton, which is also an event dispatcher.</summary>
public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
	private static T s_instance;
	private readonly Dictionary<string, List<Action<UnionAssets.FLE.CEvent>>> m_listeners = new Dictionary<string, List<Action<UnionAssets.FLE.CEvent>>>();

	public static T instance
	{
		get
		{
			if(s_instance == null) s_instance = new T();
			return s_instance;
		}
	}

	public void addEventListener(string eventName, Action handler)
	{
		addEventListener(eventName, e => handler());
	}

	public void addEventListener(string eventName, Action<UnionAssets.FLE.CEvent> handler)
	{
		List<Action<UnionAssets.FLE.CEvent>> list;
		if(!m_listeners.TryGetValue(eventName, out list)) m_listeners[eventName] = list = new List<Action<UnionAssets.FLE.CEvent>>();
		list.Add(handler);
	}

	/// <summary>Calls the event's listeners in the order they were added, with data as e.data.</summary>
	protected void dispatch(string eventName, object data)
	{
		ServiceAccount.Answer(() =>
		{
			List<Action<UnionAssets.FLE.CEvent>> list;
			if(!m_listeners.TryGetValue(eventName, out list)) return;
			UnionAssets.FLE.CEvent e = new UnionAssets.FLE.CEvent(data);
			foreach(Action<UnionAssets.FLE.CEvent> handler in list.ToArray()) handler(e);
		});
	}
}
