using System;
using UnityEngine;

/** 
 * @file GameplayController.cs
 * @brief Controlls the gameplay
 */
public class GameplayController : MonoBehaviour {
    ///< GameOver delegate
    public delegate void GameOver();

    ///< Game Over callback
    public static GameOver OnGameOver;

    ///< Internal references to the controllers.
    private PlayerController m_playerController;
    private TrackController m_trackController;
    private ObstacleController m_obstacleController;
    private ExplosionController m_explosionController;
    private GameStatsController m_gameStatsController;
    private ColourController m_colourController;
    private TileController m_tileController;
    private BackgroundGrid m_uiGrid;
    private ResetHandler m_resetHandler;

    ///< Game modes currently available
    public enum GAME_MODE { CLASSIC, RUSH, NUM_GAME_MODES, GAME_MODE_NONE = NUM_GAME_MODES }

    ///< The currently active game mode
    private GAME_MODE m_mode = GAME_MODE.NUM_GAME_MODES;

    ///< The array of gamemode objects
    private GameMode[] m_modes = new GameMode[(int)GAME_MODE.NUM_GAME_MODES];

    /**
     * @brief Getter for the game mode for the given game mode
     * @param[in] mode The mode to get
     * @return The game mode object corresponding to the mode
     */
    public GameMode GameMode(GAME_MODE mode) {
        // Modes only exist after Load1 has run; before that this returns null.
        return m_modes[(int)mode];
    }

    /**
     * @brief Getter for the currently active game mode ID
     * @return The currently active game mode ID
     */
    public GAME_MODE GameModeID {
        get { return m_mode; }
    }

    /**
     * @brief Getter for the reset handler
     * @return The ResetHandler
     */
    public ResetHandler ResetHandler {
        get { return m_resetHandler; }
    }

    /**
     * @brief Registers this component to the LoadingController process of load.
     * @param[in] loadController The loading controller to use
     * @param[in] playerController The PlayerController for this session
     * @param[in] colourController The ColourController for this session
     * @param[in] gameStatsController The GameStatsController for this session
     * @param[in] uiGrid The BackgroundGrid for this session
     */
    public void RegisterForLoad(LoadingController loadController, PlayerController playerController, ColourController colourController, GameStatsController gameStatsController, BackgroundGrid uiGrid) {
        m_playerController = playerController;
        m_gameStatsController = gameStatsController;
        m_colourController = colourController;
        m_uiGrid = uiGrid;

        RegisterTrackControllerForLoad(loadController);
        // The load callbacks run in order: Load1 needs the obstacle data that Load0 creates.
        loadController.RegisterLoadCallback(Load0);
        loadController.RegisterLoadCallback(Load1);
    }

    /**
     * @brief Handles the registering of the track controller for load, creating all required modules
     * @param[in] loadController The LoadController that will hanle load for these components
     */
    private void RegisterTrackControllerForLoad(LoadingController loadController) {
        m_explosionController = gameObject.AddComponent<ExplosionController>();
        m_tileController = gameObject.AddComponent<TileController>();
        // The tile controller needs the explosion controller before the track controller registers
        // with it.
        m_tileController.Initialise(m_explosionController);
        m_trackController = gameObject.AddComponent<TrackController>();
        m_trackController.RegisterForLoad(loadController, m_tileController);
    }

    /**
     * @brief First load function
     */
    private void Load0() {
        m_obstacleController = gameObject.AddComponent<ObstacleController>();
        m_obstacleController.Initialise(m_tileController, m_colourController);
        Resources.UnloadUnusedAssets();
    }

    /**
     * @brief Second load function
     */
    private void Load1() {
        m_resetHandler = new ResetHandler(m_trackController, m_obstacleController.ObstaclesData, m_explosionController, m_uiGrid);
        CreateGameModes();
    }

    /**
     * @brief Creates the game mode objects
     */
    private void CreateGameModes() {
        m_modes[(int)GAME_MODE.CLASSIC] = new ClassicGameMode(m_playerController, m_trackController, m_obstacleController, m_explosionController, m_tileController, m_colourController, m_resetHandler, HandleGameOver);
        m_modes[(int)GAME_MODE.RUSH] = new RushGameMode(m_playerController, m_trackController, m_obstacleController, m_explosionController, m_tileController, m_colourController, m_resetHandler, HandleGameOver);
    }

    /**
     * @brief Queries if the game can be restarted now
     * @return Can the current gamemode be restarted
     */
    public bool GameCanBeRestarted(GAME_MODE mode) {
        // When no mode is active, restart is always allowed.
        return mode == GAME_MODE.NUM_GAME_MODES || m_modes[(int)mode].CanBeRestarted();
    }

    /**
     * @brief Queries if the game can be paused now
     * @return Can the current gamemode be paused
     */
    public bool GameCanBePaused(GAME_MODE mode) {
        // When no mode is active, pausing is reported as allowed.
        return mode == GAME_MODE.NUM_GAME_MODES || m_modes[(int)mode].CanBePaused();
    }

    /**
     * @brief Restarts the game, or starts the intro
     * @param[in] mode the game mode to play
     */
    public void RestartGame(GAME_MODE mode) {
        // Switching mode mid-run ends the old run silently, without submitting its stats.
        if(m_mode != GAME_MODE.NUM_GAME_MODES && mode != m_mode && m_modes[(int)m_mode].InPlay) {
            m_modes[(int)m_mode].ForceDummyGameOver();
        }

        // Restoring the time scale keeps a restart from a paused state from staying frozen.
        Time.timeScale = 1.0f;
        // Collection happens here, between runs, to avoid pauses during play.
        GC.Collect();

        m_mode = mode;
        m_modes[(int)m_mode].RestartGame();
    }

    /**
     * @brief Public interface for taking the game into a paused state
     */
    public void PauseGame() {
        Time.timeScale = 0.0f;
    }

    /**
     * @brief Public interface for resuming the game from a paused state
     */
    public void ResumeGame() {
        Time.timeScale = 1.0f;
    }

    /**
     * @brief Updates the current game mode
     */
    private void Update() {
        if(m_mode != GAME_MODE.NUM_GAME_MODES) {
            // No mode updates until the first RestartGame sets m_mode.
            m_modes[(int)m_mode].Update(Time.deltaTime);
        }
    }

    /**
     * @brief Handles a game over by informing the active gamemode of submitted data and calling OnGameOver()
     */
    private void HandleGameOver() {
        // The stats are taken from the mode active at game over; the mode passes this method in as
        // its callback.
        m_modes[(int)m_mode].SubmitRunData(m_gameStatsController);

        if(OnGameOver != null) {
            OnGameOver();
        }
    }
}
