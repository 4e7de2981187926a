/*
 * Each frame, once MainController has loaded, places a lens flare 100 units from the main camera
 * toward a point fixed at Start, and tints it with the main colour at full alpha.
 */
using UnityEngine;

public class FlareHandler : MonoBehaviour
{
	Vector3 m_absoluteFlarePosition = Vector3.zero;
	public MainController MainController;
	ProFlare m_flare;
	void Start()
	{
		m_flare = GetComponent<ProFlare>();

		m_absoluteFlarePosition = transform.position - Camera.main.transform.position;
		m_absoluteFlarePosition *= 100000f;
	}

	void Update()
	{
		if (MainController.Loaded == false)
			return;

		Vector3 flareVector = (m_absoluteFlarePosition - Camera.main.transform.position).normalized;


		transform.position = Camera.main.transform.position + (flareVector * 100);


		Color tintedColour = MainController.ColourController.MainColour;
		tintedColour.a = 1f;
		m_flare.GlobalTintColor = tintedColour;
	}


}
