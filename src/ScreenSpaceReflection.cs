using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ScreenSpaceReflection : ImageEffectBase
{
	// since unity won't give us a render target on the mali GPU, we render the view space normals ourselves
	public Shader ReplacementShader;
	RenderTexture m_normalsRenderTarget;
	Camera m_normalsCamera;

	// raymarch optimisation
	[Range(0.01f, 0.1f)]
	public float RayMarchProp = 0.05f;

	// clamped between between 4 and 128
	[Range(4, 128)]
	public int MaxSamples = 16;

	void Awake()
	{
		
	}

	protected override void Start()
	{
		// the camera needs a depth texture
		GetComponent<Camera>().depthTextureMode =  DepthTextureMode.Depth;

		// create a normals camera, which can render the scene in view spaces
		GameObject normalsCamera = new GameObject();
		m_normalsCamera = normalsCamera.AddComponent<Camera>();
		m_normalsCamera.enabled = false;
		m_normalsCamera.hideFlags = HideFlags.HideAndDontSave;
	}

	/**
   * @brief Convert matrix from OpenGL to DX convention
   */
	private Matrix4x4 TryConvertToDX(Matrix4x4 glMatrix)
	{
		Matrix4x4 dxMatrix = glMatrix;
		// Direct3D clip depth runs 0..1 instead of -1..1, so the z row is remapped to z*0.5 +
		// w*0.5.
		bool isDirectX = SystemInfo.graphicsDeviceVersion.IndexOf("Direct3D") > -1;

		if (isDirectX)
		{
			for(int i=0; i<4; ++i)
			{
				dxMatrix[2,i] = dxMatrix[2,i] * 0.5f + dxMatrix[3,i] * 0.5f;

			}
		}

		return dxMatrix;
	}

	private Matrix4x4 CalculateProjectionMatrix(Camera camera)
	{
		Matrix4x4 projectionMatrix = camera.projectionMatrix;

		// Resetting gives the camera's default projection; a custom one is restored straight after
		// so rendering is unaffected, while a default one is left to follow the field of view and
		// aspect.
		camera.ResetProjectionMatrix();
		Matrix4x4 matrix =  camera.projectionMatrix;
		if (matrix != projectionMatrix)
			camera.projectionMatrix = projectionMatrix;

		return TryConvertToDX(matrix);
	} 

	private Vector4 CalculateProjectionInfo(Matrix4x4 P)
	{

		// Per-pixel factors the shader uses to rebuild view-space positions from screen
		// coordinates and depth.
		return new Vector4( 
			-2.0f / (Screen.width * P[0]),
			-2.0f / (Screen.height * P[5]), 
			(1.0f - P[2]) / P[0],
			(1.0f + P[6]) / P[5]);
	}

	// sets a temporary rendertexture to the view space normals
	void OnPreRender()
	{
		// A temporary target is taken each frame and given back after the blit; point filtering
		// keeps normals unblended.
		m_normalsRenderTarget = RenderTexture.GetTemporary(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight, 24);
		m_normalsRenderTarget.filterMode = FilterMode.Point;

		// Copy the main camera each frame so the normals view matches its position, projection and
		// size.
		m_normalsCamera.CopyFrom(GetComponent<Camera>());
		m_normalsCamera.backgroundColor = Color.clear;
		m_normalsCamera.clearFlags = CameraClearFlags.Color;
		m_normalsCamera.targetTexture = m_normalsRenderTarget;
		m_normalsCamera.RenderWithShader(ReplacementShader, "Reflect");
	}


	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Matrix4x4 projectionMatrix = CalculateProjectionMatrix(GetComponent<Camera>());

		material.SetFloat("_RayMarchProp", RayMarchProp);
		material.SetInt("_MaxSamples", MaxSamples);
		material.SetVector("_ProjInfo", CalculateProjectionInfo(projectionMatrix));
		material.SetMatrix("_ProjectionMatrix", projectionMatrix);
		material.SetMatrix("_InverseProjectionMatrix", projectionMatrix.inverse);
		material.SetMatrix("_InvTransProjMatrix", projectionMatrix.inverse.transpose);

		material.SetTexture("_ViewSpaceNormals", m_normalsRenderTarget);

		Graphics.Blit(source, destination, material);

		// Releasing here pairs with the GetTemporary in OnPreRender so textures don't pile up
		// across frames.
		if (m_normalsRenderTarget != null)
		{
			RenderTexture.ReleaseTemporary(m_normalsRenderTarget);
			m_normalsRenderTarget = null;
		}

	}
}
