using System.Collections.Generic;
using InControl;
using UnityEngine;

public class HardwareBackButton : MonoBehaviour 
{
	public delegate bool Pressed();

	public static List<Pressed> s_listeners = new List<Pressed>();
	private static HardwareBackButton s_instance = null;

	public static void RegisterListener(Pressed onPressed)
	{
		if( s_instance == null )
		{
			Init();
		}

		// Listeners are asked in registration order; the first to return true stops the rest.
		// Nothing removes them.
		s_listeners.Add(onPressed);
	}

	private static void Init()
	{
		GameObject go = new GameObject("HardwareBackButtonDummy");
		s_instance = go.AddComponent<HardwareBackButton>();
	}
	
	void Update () 
	{

        // WasPressed, like Escape's GetKeyDown, is true only on the frame the button goes down, so
        // listeners are called once a press however long it is held.
        if (InputManager.ActiveDevice.GetControl(InputControlType.Back).WasPressed ||
            InputManager.ActiveDevice.GetControl(InputControlType.Action2).WasPressed ||
            Input.GetKeyDown(KeyCode.Escape))
		{
			foreach(var listener in s_listeners)
			{
				if(listener())
				{
					break;
				}
			}
		}
	}
}
