using System;
using UnityEngine;

/** 
 * @file RushGameMode.cs
 * @brief The rush game mode: RUSH_TIME seconds of play, gates every RushLevelController.LEVEL_CHANGE_TIME, scored by gates passed.
 */
public class RushGameMode : GameMode {

    ///< The time of a run in play
    public const float RUSH_TIME = 60.0f;

    ///< The player run speed at the start
    public const float INITIAL_SPEED = 20.0f;

    ///< The maximum player run speed.
    public const float MAX_SPEED = 40;

    ///< The speed increment for per level change
    public const float SPEED_INCREMENT = 2.0f;

    ///< The acceleration to change speed, so a gate's increase is reached over its sequence
    public const float ACCELERATION = 1.0f;

    ///< The number of increments before going to full speed: the increments alone reach it
    public const int FULL_SPEED_INCREMENTS = 10;

    ///< Reference to the level controller
    private RushLevelController m_levelController;

    ///< The current time in the state
    private float m_stateTimer;

    ///< The time of the run left
    private float m_timeLeft = RUSH_TIME;

    ///< The initial orientation after reset
    private Quaternion m_initialOrientation = Quaternion.identity; 

    ///< Initial state; the states are classic's
    private ClassicGameMode.STATE m_state = ClassicGameMode.STATE.NUM_STATES;

    /** 
     * @brief Constructor
     * @param[in] play The PlayerController for this session
     * @param[in] track The TrackController for this session
     * @param[in] obstacle The ObstacleController for this session
     * @param[in] explode The ExplosionController for this session
     * @param[in] tiles The TileController for this session
     * @param[in] colour The ColourController for this session
     * @param[in] reset The ResetHandler for this session
     * @param[in] onGameOver The callback function when the game ends
     */
    public RushGameMode(PlayerController play, TrackController track, ObstacleController obstacle, ExplosionController explode, TileController tiles, ColourController colour, ResetHandler reset, System.Action onGameOver) 
        : base(play, track, obstacle, explode, tiles, reset, onGameOver) {
        m_levelController = new RushLevelController(play, track.TrackSectionPicker, colour, obstacle);
    }

    /**
     * @brief Getter for the time of the run left, RUSH_TIME until play and 0 once timed out
     * @return The time left
     */
    public float TimeLeft {
        get { return m_timeLeft; }
    }

    /**
     * @brief Getter for the number of gates passed in the run
     * @return The gates passed
     */
    public int GateCount {
        get { return m_levelController.GateCount; }
    }

    /**
     * @brief Getter for if the game is currently being played.
     * @return Is the game being played.
     */
    public override bool InPlay {
        get { return m_state == ClassicGameMode.STATE.IN_PLAY; }
    }

    /**
     * @brief Queries if it is possible to restart the game
     * @return Can the game be restarted
     */
    public override bool CanBeRestarted() {
        return m_state != ClassicGameMode.STATE.PRE_INTRO && m_state != ClassicGameMode.STATE.INTRO && !m_resetHandler.ResetPending;
    }

    /**
     * @brief Queries if it is possible to pause the game
     * @return Can the game be paused
     */
    public override bool CanBePaused() {
        return m_state == ClassicGameMode.STATE.IN_PLAY && !m_resetHandler.ResetPending;
    }

    /**
     * @brief Restart the game mode
     */
    public override void RestartGame() {
        if(CanBeRestarted()) {
            if(m_state == ClassicGameMode.STATE.IN_PLAY) {
                HandleSystemsGameOver(MAX_SPEED);
                SwitchState(ClassicGameMode.STATE.RESTARTING);
            }
            else {
                StartPreIntro();
            }
        }
    }

    /**
     * @brief Ends the game mode without any feedback or run data
     */
    public override void ForceDummyGameOver() {
        HandleSystemsGameOver(MAX_SPEED);
        SwitchState(ClassicGameMode.STATE.GAME_OVER);
    }

    /**
     * @brief Starts the pre intro period
     */
    private void StartPreIntro() {
        m_explosionController.ForceExplodeAllNotExplodedNow();

        var angles = m_playerController.transform.rotation.eulerAngles;
        m_initialOrientation = Quaternion.Euler(new Vector3(0, angles.y, 0));

        m_playerController.ResetGame(TOTAL_RESET_TIME, m_initialOrientation, INITIAL_SPEED, SPEED_INCREMENT, MAX_SPEED, ACCELERATION, FULL_SPEED_INCREMENTS);
        PlayerController.OnPlayerCollided += HandlePlayerCollided;

        SwitchState(ClassicGameMode.STATE.PRE_INTRO);
    }

    /**
     * @brief Starts the intro period
     */
    private void StartIntro() {
        m_timeLeft = RUSH_TIME;
        m_resetHandler.StartReset();
        m_obstacleController.ResetGame();
        m_trackController.ResetGame(m_playerController.transform.position, m_initialOrientation, m_playerController.Speed, GAME_RESET_TIME, m_levelController);

        SwitchState(ClassicGameMode.STATE.INTRO);
    }

    /**
     * @brief Starts play
     */
    private void Play() {
        m_explosionController.ClearUnAquiredExplodedTiles(Camera.main);
        m_playerController.Play();
        m_levelController.Play();
        SwitchState(ClassicGameMode.STATE.IN_PLAY);
    }

    /**
     * @brief Updates the game mode object
     * @param[in] delta The delta time of the frame
     */
    public override void Update(float delta) {
        m_stateTimer += delta;
        m_levelController.Update(delta);

        switch(m_state) {
            case ClassicGameMode.STATE.RESTARTING: {
                if(m_stateTimer >= RESTART_TIME) {
                    StartPreIntro();
                }
                break;
            }
            case ClassicGameMode.STATE.PRE_INTRO: {
                if(m_stateTimer >= RESTART_TIME) {
                    StartIntro();
                }
                break;
            }
            case ClassicGameMode.STATE.INTRO: {
                if(m_playerController.ResetComplete && m_trackController.ResetComplete && m_explosionController.AllExploded) {
                    Play();
                }
                break;
            }
            case ClassicGameMode.STATE.IN_PLAY: {
                // The state timer was zeroed on entry, so it is the time in play; running out ends
                // the run as a crash does.
                m_timeLeft = Mathf.Max(RUSH_TIME - m_stateTimer, 0.0f);
                EquivalentDevice.Update(Time.deltaTime);
                if(m_timeLeft <= 0.0f) {
                    HandleGameOver();
                }
                break;
            }
        }
    }

    /**
     * @brief Switches the internal state and resets the state timer
     * @param[in] newState The STATE to enter
     */
    private void SwitchState(ClassicGameMode.STATE newState) {
        m_stateTimer = 0;
        m_state = newState;
    }

    /**
     * @brief Explodes any obstacle collided with, ending the game
     * @param[in] collider The collider hit
     */
    private void HandlePlayerCollided(Collider collider) {
        if(m_state == ClassicGameMode.STATE.IN_PLAY) {
            var obstacle = collider.transform.parent.GetComponent<Obstacle>();
            if(obstacle != null) {
                obstacle.Explode(m_playerController.transform, MAX_SPEED, 120.0f, true);
                HandleGameOver();
            }
        }
    }

    /**
     * @brief Handles necessary game over calculations
     */
    private void HandleGameOver() {
        SwitchState(ClassicGameMode.STATE.GAME_OVER);

        if(m_onGameOver != null) {
            m_onGameOver();
        }
        HandleSystemsGameOver(MAX_SPEED);
    }

    /**
     * @brief Explodes all un exploded items and disables player controllers etc.
     * @param[in] explosionPropogationSpeed The speed to indicate the explosion moving backwards
     */
    private void HandleSystemsGameOver(float explosionPropogationSpeed) {
        m_explosionController.ClearOffscreenEntries = false;

        m_playerController.HandleGameOver();
        m_levelController.HandleGameOver();    
        m_trackController.HandleGameOver(m_playerController.transform, explosionPropogationSpeed, 30);
        m_obstacleController.Explode(m_playerController.transform, explosionPropogationSpeed, 30);
        PlayerController.OnPlayerCollided -= HandlePlayerCollided;
    }

    /**
     * @brief Handles the stats of the game mode when the game ends
     * @param[in] gameStatsController The reference to the game stats controller for this session
     */
    public override void SubmitRunData(GameStatsController gameStatsController) {
        gameStatsController.SubmitRushGates(m_levelController.GateCount);
    }
}
