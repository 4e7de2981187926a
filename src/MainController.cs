/*
 * Owns the game's top-level controllers and routes game flow between them. LoadingController calls
 * RegisterForLoad, which adds the core components and hands gameplay its own load registration. It
 * then queues the remaining setup as callbacks that run one per frame in order: PostGameplayLoad,
 * CompleteLoad, a garbage collection, LoadSky and ShowUIPostLoad. CompleteLoad sets Loaded, and
 * until then TryStartGame does nothing. Afterwards the pause, resume, restart and start methods
 * drive GameplayController, UIController and MusicController together. Game-over events pick the
 * matching game-over screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainController : MonoBehaviour
{
    public const float GRID_TRANSITION_GAME_OVER_TIME = 0.5f;

    public CodeStage.AdvancedFPSCounter.AFPSCounter FPS = null;
    public string TestLanguage = string.Empty;

    private PlayerController m_playerController = null;
    private GameplayController m_gameplayController = null;
    private ColourController m_colourController = null;
    private UIController m_uiController = null;
    private GameDataController m_gameDataController = null;
    private GameStatsController m_gameStatsController = null;
    private MusicController m_musicController = null;
    private GameServicesController m_gameServicesController = null;
    private BackgroundGrid m_uiGrid = null;

    /// <summary>
    /// This flag is set only by CompleteLoad and gates TryStartGame.
    /// </summary>
    private bool m_loaded = false;

    public PlayerController PlayerController
    {
        get
        {
            return m_playerController;
        }
    }
    public GameplayController GameplayController
    {
        get
        {
            return m_gameplayController;
        }
    }
    public ColourController ColourController
    {
        get
        {
            return m_colourController;
        }
    }
    public GameDataController GameDataController
    {
        get
        {
            return m_gameDataController;
        }
    }
    public GameStatsController GameStatsController
    {
        get
        {
            return m_gameStatsController;
        }
    }
    public GameServicesController GameServicesController
    {
        get
        {
            return m_gameServicesController;
        }
    }

    public MusicController MusicController
    {
        get
        {
            return m_musicController;
        }
    }
    public bool Loaded
    {
        get
        {
            return m_loaded;
        }
    }
    // Use this for initialization
    void Start()
    {
        OnScreenMessages.Add("Device Model: " + SystemInfo.deviceModel);
        OnScreenMessages.Add("Mem: " + SystemInfo.systemMemorySize);
    }

    private void RegisterGameplayForLoad(LoadingController loadController)
    {
        m_gameplayController = gameObject.AddComponent<GameplayController>();
        // The UI grid comes from the loading screen; the player, colour and stats controllers must
        // already exist, which RegisterForLoad ensures by adding them first.
        m_gameplayController.RegisterForLoad(loadController, m_playerController, m_colourController, m_gameStatsController, m_uiGrid);
    }

    private void PostGameplayLoad()
    {
        m_gameServicesController = gameObject.AddComponent<GameServicesController>();
        m_gameServicesController.Initialise(m_gameStatsController);

        m_musicController = gameObject.AddComponent<MusicController>();
        m_musicController.Begin();

        // UIController is fetched rather than added, so it must already be on this GameObject.
        m_uiController = gameObject.GetComponent<UIController>();
        m_uiController.Initialise(m_uiGrid, this, TestLanguage);
        m_playerController.PostLoad();
    }

    private void ShowUIPostLoad()
    {
        // Register hooks to Game Services state change events.
        m_gameServicesController.OnSignInSucceeded += () => m_gameDataController.AutoGameServicesSignIn = true;
        m_gameServicesController.OnSignedOut += () => m_gameDataController.AutoGameServicesSignIn = false;

        if (m_gameDataController.AutoGameServicesSignIn == true)
            m_gameServicesController.SignIn();

        m_uiController.ShowMain();
    }
    
    private void LoadSky()
    {
        // Devices ranked below the IPHONE4S equivalent get the compressed skybox material.
        if (EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE4S))
            RenderSettings.skybox = Resources.Load("Sky/SkyCompressed") as Material;
        else
            RenderSettings.skybox = Resources.Load("Sky/Sky") as Material;
    }
    
    private void CompleteLoad()
    {
        // OnGameOver is a static event, so the handler is subscribed once, when loading finishes.
        GameplayController.OnGameOver += HandleGameOver;
        // The rate is set to 60 and then passed straight to RefreshFrameTimes, which drops it to
        // 30 with a 0.035-second fixed step on devices worse than IPHONE5.
        Application.targetFrameRate = 60;

        RefreshFrameTimes();
        Resources.UnloadUnusedAssets();

        m_loaded = true;
    }
    
    public void RegisterForLoad(LoadingController loadController)
    {
        // The grid exists by now because LoadingController creates it in Start, before the first
        // Update that calls this.
        m_uiGrid = loadController.UIGrid;
        LoadAndInstancePrefab("MainScenePrefabs/Analytics");

        m_playerController = gameObject.AddComponent<PlayerController>();
        m_colourController = gameObject.AddComponent<ColourController>();
        m_gameDataController = gameObject.AddComponent<GameDataController>();
        m_gameStatsController = gameObject.AddComponent<GameStatsController>();

        // The data controller's device getter and setter are handed to EquivalentDevice, which is
        // why that controller is added just above.
        EquivalentDevice.SetSavedDeviceFunctions(m_gameDataController.GetDevice, m_gameDataController.SetDevice);
        RegisterGameplayForLoad(loadController);

        // Callbacks run in registration order, one per frame, after anything
        // GameplayController.RegisterForLoad queued; ShowUIPostLoad comes last because it needs
        // the services and UI controllers set in PostGameplayLoad.
        loadController.RegisterLoadCallback(PostGameplayLoad);
        loadController.RegisterLoadCallback(CompleteLoad);
        // GC.Collect matches the LoadCallback signature and runs as a load step of its own.
        loadController.RegisterLoadCallback(System.GC.Collect);
        loadController.RegisterLoadCallback(LoadSky);
        loadController.RegisterLoadCallback(ShowUIPostLoad);
    }

    public void TryStartGame(GameplayController.GAME_MODE gameMode)
    {
        if (m_loaded)
            StartGame(gameMode);
    }

    public void PauseGame()
    {
        if(m_gameplayController.GameCanBePaused(m_gameplayController.GameModeID))
        {          
            m_gameplayController.PauseGame();
            m_uiController.ShowPause();
            m_musicController.OnPause();
        }
    }

    public void RestartGame()
    {
        // This goes straight to StartGame, so it skips the Loaded check and replays the current
        // mode.
        StartGame(m_gameplayController.GameModeID);
    }

    public void ResumeGame()
    {
        m_gameplayController.ResumeGame();
        // Resuming uses a 0.25-second transition, shorter than the 0.5-second one used when a game
        // starts.
        m_uiController.ShowGame(m_gameplayController.GameModeID, 0.25f);
        m_musicController.StartGame();
    }

    private void StartGame(GameplayController.GAME_MODE gameMode)
    {
        // Nothing changes unless gameplay allows a restart in this mode.
        if(m_gameplayController.GameCanBeRestarted(gameMode))
        {
            m_gameplayController.RestartGame(gameMode);
            m_uiController.ShowGame(gameMode, GRID_TRANSITION_GAME_OVER_TIME);
            m_musicController.StartGame();
        }
    }

    private void HandleGameOver()
    {
        // RUSH gets its own game-over screen; any other mode shows the classic one.
        if(m_gameplayController.GameModeID == GameplayController.GAME_MODE.RUSH)
            m_uiController.ShowRushGameOver();
        else
            m_uiController.ShowClassicGameOver();

        m_musicController.OnGameOver();
    }

    private void LoadAndInstancePrefab(string path)
    {
        Instantiate(Resources.Load(path));
    }

    private void CycleLanguage()
    {
        List<string> languages = I2.Loc.LocalizationManager.GetAllLanguages();
        
        // Steps to the language after the current one and wraps: with three languages and the
        // current one at index 2, (2 + 1) % 3 selects index 0. If the current language is not
        // listed, nothing changes.
        for(int i = 0; i < languages.Count; ++i)
        {
            if (languages[i] == I2.Loc.LocalizationManager.CurrentLanguage)
            {
                I2.Loc.LocalizationManager.CurrentLanguage = languages[(i + 1) % languages.Count];
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // This is called every frame, but the targetFrameRate == 60 test means it only acts after
        // something sets the rate back to 60.
        RefreshFrameTimes();
    }

    private void RefreshFrameTimes()
    {
        // Set the FPS Correctly.
        if (EquivalentDevice.DeviceIsWorseThan(EquivalentDevice.DEVICE.IPHONE5) && Application.targetFrameRate == 60)
        {
            Time.fixedDeltaTime = 0.035f;
            Application.targetFrameRate = 30;
        }
    }
}
