/*
 * Displays a loading screen and drives the game's startup. Start builds a background grid, a
 * centred icon, a progress bar and a dedicated UI camera. Update then walks a state machine. In
 * its first frame it asks MainController to queue load callbacks. It then runs exactly one queued
 * callback per frame while widening the bar. Finally it destroys the camera and fades the icon and
 * bar out, while the background grid stays and is shared through UIGrid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LoadingController: MonoBehaviour
{
    public delegate void LoadCallback();

    public MainController MainController;

    private const float ICON_HEIGHT_PROPORTION = 0.8f;
    private const float SOURCE_ICON_HEIGHT = 512.0f;
    private const float SOURCE_BAR_HEIGHT = 32.0f;

    /// <summary>
    /// Callbacks run in the order they were registered; m_currentLoadCallback is the index of the
    /// next one to run.
    /// </summary>
    private List<LoadCallback> m_loadCallbacks = new List<LoadCallback>();
    private int m_currentLoadCallback = 0;
    private float m_barScaleIncrement = 1.0f;
    private BackgroundGrid m_backgroundGrid = null;

    private SpriteRenderer m_popcornSprite = null;
    private GameObject m_loadingRoot = null;
    private SpriteRenderer m_loadingBackSprite = null;
    private SpriteRenderer m_loadingBarSprite = null;

    private GameObject m_loadingCamera = null;

    /// <summary>
    /// States are advanced with ++, so the declaration order is the execution order; DONE has no
    /// case in Update and leaves the controller idle.
    /// </summary>
    private enum STATE
    {
        PRELOAD = 0,
        LOAD,
        POST_LOAD,
        DONE,
        NUM_STATES
    }
    private STATE m_state = STATE.PRELOAD;

    public BackgroundGrid UIGrid
    {
        get
        {
            return m_backgroundGrid;
        }
    }

    void Start()
    {
        // Set up the grid in the background.
        m_backgroundGrid = gameObject.AddComponent<BackgroundGrid>();
        m_backgroundGrid.Load (Color.white);

        // Sprite Renderer objects.
        m_popcornSprite = (Instantiate(Resources.Load("UI/Popcorn256")) as GameObject).GetComponent<SpriteRenderer>();
        m_popcornSprite.transform.parent = transform;

        // Object roots.
        m_loadingRoot = Instantiate(Resources.Load("UI/Loading")) as GameObject;
        m_loadingRoot.transform.parent = transform;

        m_loadingBackSprite = m_loadingRoot.FindChild("Back").GetComponent<SpriteRenderer>();
        m_loadingBarSprite =m_loadingRoot.FindChild("Bar").GetComponent<SpriteRenderer>();

        // Now the render target stuff has been created, create a load camera.
        m_loadingCamera = CreateLoadingCamera();

        ConfigureSprites();
        // DOTween is set up here with error-only logging, before the POST_LOAD fades depend on it.
        DOTween.Init(true, false, LogBehaviour.ErrorsOnly);
    }

    public void RegisterLoadCallback(LoadCallback func)
    {
        m_loadCallbacks.Add(func);
    }

    private void ConfigureSprites()
    {
        // Some configuration.
        int iconSize = Mathf.FloorToInt(Screen.height * ICON_HEIGHT_PROPORTION);
        iconSize = (iconSize % 2) == 0 ? iconSize : iconSize + 1;

        float relativeIconSize = iconSize / (float)Screen.height;
        // Screen fraction is divided by the 512-pixel source height: 1068 / 1334 ≈ 0.8006 gives a
        // scale of about 0.00156, applied to the icon and both bar sprites alike.
        float scale = relativeIconSize / SOURCE_ICON_HEIGHT;
        m_popcornSprite.transform.localScale = new Vector3(scale, scale, 1.0f);
        m_popcornSprite.transform.position = new Vector3(0.0f, 0.0f, -1.0f);

        m_loadingBackSprite.transform.localScale = new Vector3(scale, scale, 1.0f);
        m_loadingBarSprite.transform.localScale = new Vector3(scale, scale, 1.0f);

        m_loadingRoot.transform.position = new Vector3(0.0f, -0.6f, 0.0f);
    }

    void Update()
    {
        switch(m_state)
        {
            case STATE.PRELOAD:
                // MainController fills m_loadCallbacks during this call, so the bar increment can
                // only be computed after it.
                MainController.RegisterForLoad(this);
                // Each completed callback adds an equal slice of the bar's configured width; with
                // six callbacks each one adds a sixth.
                m_barScaleIncrement = m_loadingBarSprite.transform.localScale.x / m_loadCallbacks.Count;
                m_loadingBarSprite.transform.localScale = new Vector3(0, m_loadingBarSprite.transform.localScale.y, 1);
                m_state++;
                break;

            case STATE.LOAD:
                // This is checked before anything runs, so the frame after the last callback only
                // advances the state.
                if(m_currentLoadCallback >= m_loadCallbacks.Count)
                {
                    m_state++;
                    break;
                }

                // The post-increment leaves the index equal to the number of callbacks run, so
                // after the last one the bar is back at its full configured width.
                LoadCallback func = m_loadCallbacks[m_currentLoadCallback++];
                OnScreenMessages.Add("Loading Call: " + func.Method.Name);
                func();
                m_loadingBarSprite.transform.localScale = new Vector3(m_barScaleIncrement * m_currentLoadCallback, m_loadingBarSprite.transform.localScale.y, 1);
                break;

            case STATE.POST_LOAD:
                // Fade out colour targets.
                Destroy(m_loadingCamera);

                // Each sprite fades to transparent over 0.6 seconds and is deactivated when its
                // own tween completes.
                float length = 0.6f;
                m_popcornSprite.DOColor(new Color(1, 1, 1, 0), length).OnComplete(() => m_popcornSprite.gameObject.SetActive(false));
                m_loadingBarSprite.DOColor(new Color(1, 1, 1, 0), length).OnComplete(() => m_loadingBarSprite.gameObject.SetActive(false));
                m_loadingBackSprite.DOColor(new Color(1, 1, 1, 0), length).OnComplete(() => m_loadingBackSprite.gameObject.SetActive(false));

                // The state is set directly to DONE, so this branch runs only once.
                m_state = STATE.DONE;
                break;
        }
    }

    private GameObject CreateLoadingCamera()
    {
        GameObject go = new GameObject();
        go.layer = LayerMask.NameToLayer("UI");
        
        Camera camera = go.AddComponent<Camera>();
        // Clearing only depth keeps what lower-depth cameras already drew, and depth 1 orders this
        // camera after them.
        camera.clearFlags = CameraClearFlags.Depth;
        // << binds tighter than |, so the mask is the union of the UI and UI Background layer
        // bits.
        camera.cullingMask = 1 << LayerMask.NameToLayer("UI") | 1 << LayerMask.NameToLayer("UI Background");
        camera.orthographic = true;
        camera.orthographicSize = 1.0f;
        // The negative near plane keeps sprites at z = -1 and z = 0 inside the -10..10 clip range.
        camera.nearClipPlane = -10.0f;
        camera.farClipPlane = 10.0f;
        camera.depth = 1.0f;

        go.AddComponent<GUILayer>();

        return go;
    }
}
