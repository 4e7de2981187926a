/*
 * Keeps main, obstacle and grid colours as HSV values derived from BaseColour. It also runs in
 * edit mode. Each frame it turns the main and obstacle values into Colors and tints the skybox
 * with the main one. Hue and Value change only the HSV fields, so MainColour and ObstacleColour
 * catch up at the next Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColourController : MonoBehaviour
{
	public Color BaseColour = new Color(0.047058824f, 0.5686275f, 0.5686275f, 0);
	Color m_mainColour;
	HSV m_hsvMainColour;
	Color m_obstacleColour;
	HSV m_hsvObstacleColour;
	HSV m_hsvGridColour;

	public Color MainColour
	{
		get { return m_mainColour;}
	}

	public Color ObstacleColour
	{
		get { return m_obstacleColour;}
	}

	public Color GridColour
	{
		get
		{ 

			// Each read returns the current grid colour and then steps its hue by 45 degrees, so
			// successive reads cycle through eight hues, e.g. 200, 245, 290, 335, 20.
			Color gridColour = m_hsvGridColour.ToColor();
			m_hsvGridColour.H = (m_hsvGridColour.H + 45) % 360;


			return gridColour; }
	}

	public float Hue
	{
		get { return m_hsvMainColour.H; }
		set
		{
			m_hsvMainColour.H = value % 360;
			m_hsvObstacleColour.H = value + 180;
			m_hsvGridColour.H = value + 180;
		}
	}

	public float Value
	{
		get { return m_hsvMainColour.V; }
		set {  m_hsvMainColour.V = value; }
	}

	void Awake()
	{
		InitialiseColours();
		UpdateColorsFromHSVs();
	}

	void Update()
	{
		UpdateColorsFromHSVs();


		if (RenderSettings.skybox != null)
			RenderSettings.skybox.SetColor("_Tint", m_mainColour);
	}

	void InitialiseColours()
	{
		m_hsvMainColour = BaseColour.ToHSV();
		m_hsvMainColour.S *= 0.2f;

		m_hsvObstacleColour = BaseColour.ToHSV();
		m_hsvObstacleColour.H += 180;
		m_hsvObstacleColour.V *= 1.2f;
		m_hsvObstacleColour.S *= 1.1f;

		m_hsvGridColour = BaseColour.ToHSV();
		m_hsvGridColour.H += 180;
		m_hsvGridColour.V *= 0.5f;
		m_hsvGridColour.S *= 0.55f;
	}

	void UpdateColorsFromHSVs()
	{
		m_mainColour = m_hsvMainColour.ToColor();
		m_mainColour.a = 0;
		m_obstacleColour = m_hsvObstacleColour.ToColor();
	}
}
