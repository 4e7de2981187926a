using UnityEngine;
using DG.Tweening;

/// <summary>
/// The grid of lines behind the loading screen and the menus, on the "UI Background" layer. All its
/// lines share one material, so one colour change recolours the whole grid.
/// </summary>
public class BackgroundGrid : MonoBehaviour
{
	/// <summary>
	/// The grid covers 4.5 x 2.5 units around the object, a little more than the loading camera's
	/// view (orthographic size 1, so 2 high and 3.6 wide at 16:9), with lines 0.25 apart.
	/// </summary>
	private const float HALF_WIDTH = 2.25f;
	private const float HALF_HEIGHT = 1.25f;
	private const float LINE_SPACING = 0.25f;
	private const float LINE_THICKNESS = 0.01f;
	/// <summary>
	/// Behind the loading sprites (z 0 and -1) and inside the loading camera's clip range.
	/// </summary>
	private const float DEPTH = 5.0f;

	private GameObject m_gridRoot;
	private Material m_material;
	private Color m_colour;
	private Color m_shownColour;
	private Tweener m_tweener;

	/// <summary>
	/// The colour the grid is set to: the one given to Load or to the latest Transition, which a
	/// running transition is on its way to.
	/// </summary>
	public Color Colour { get { return m_colour; } }

	/// <summary>
	/// Builds the grid the first time and shows it in the given colour at once.
	/// </summary>
	public void Load(Color colour)
	{
		if (m_gridRoot == null)
		{
			m_gridRoot = new GameObject("BackgroundGrid");
			m_gridRoot.transform.parent = transform;
			m_gridRoot.transform.localPosition = new Vector3(0f, 0f, DEPTH);
			m_material = new Material(Shader.Find("Unlit/Color"));

			// Left on the default layer if the project has no "UI Background" layer.
			int layer = Mathf.Max(LayerMask.NameToLayer("UI Background"), 0);
			m_gridRoot.layer = layer;
			for (float x = -HALF_WIDTH; x <= HALF_WIDTH + 0.001f; x += LINE_SPACING)
			{
				CreateLine(new Vector3(x, 0f, 0f), new Vector3(LINE_THICKNESS, HALF_HEIGHT * 2f, 1f), layer);
			}
			for (float y = -HALF_HEIGHT; y <= HALF_HEIGHT + 0.001f; y += LINE_SPACING)
			{
				CreateLine(new Vector3(0f, y, 0f), new Vector3(HALF_WIDTH * 2f, LINE_THICKNESS, 1f), layer);
			}
		}

		m_colour = colour;
		StopTransition();
		ShowColour(colour);
	}

	/// <summary>
	/// Recolours the grid from the colour it shows now to the given one over time seconds (scaled
	/// time); a transition still running is replaced.
	/// </summary>
	public void Transition(Color colour, float time)
	{
		StopTransition();
		m_colour = colour;

		if (time <= 0f)
		{
			ShowColour(colour);
		}
		else
		{
			Color from = m_shownColour;
			float blend = 0f;
			m_tweener = DOTween.To(() => blend, x => { blend = x; ShowColour(Color.Lerp(from, colour, x)); }, 1f, time).OnComplete(() => m_tweener = null);
		}
	}

	private void StopTransition()
	{
		if (m_tweener != null)
		{
			m_tweener.Kill();
			m_tweener = null;
		}
	}

	private void ShowColour(Color colour)
	{
		m_shownColour = colour;
		if (m_material != null)
		{
			m_material.SetColor("_Color", colour);
		}
	}

	private void CreateLine(Vector3 localPosition, Vector3 localScale, int layer)
	{
		// A quad primitive scaled into a thin bar; the grid is only drawn, so its collider goes.
		GameObject line = GameObject.CreatePrimitive(PrimitiveType.Quad);
		DestroyImmediate(line.GetComponent<Collider>());
		line.name = "GridLine";
		line.layer = layer;
		line.transform.parent = m_gridRoot.transform;
		line.transform.localPosition = localPosition;
		line.transform.localRotation = Quaternion.identity;
		line.transform.localScale = localScale;
		line.GetComponent<Renderer>().sharedMaterial = m_material;
	}
}
