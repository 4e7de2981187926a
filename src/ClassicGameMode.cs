using System;
using UnityEngine;

/** 
 * @file ClassicGameMode.cs
 * @brief The classic game mode.
 */
public class ClassicGameMode : GameMode {

    ///< The maximum player run speed.
    public const float MAX_SPEED = 40;

    ///< The speed increment for per level change
    public const float SPEED_INCREMENT = 1.0f;

    ///< The acceleration to change speed
    public const float ACCELERATION = 0.5f;

    ///< The number of increments before going to full speed.
    public const int FULL_SPEED_INCREMENTS = 6;

    ///< Reference to the level controller
    private ClassicLevelController m_levelController;

    ///< Internal state for classic game mode
    public enum STATE { RESTARTING, PRE_INTRO, INTRO, IN_PLAY, GAME_OVER, NUM_STATES, NONE = NUM_STATES }

    ///< The current time in the state
    private float m_stateTimer;

    ///< The current time in play
    private float m_gameTime;

    ///< The initial orientation after reset
    private Quaternion m_initialOrientation = Quaternion.identity; 
    
    ///< Initial state
    private STATE m_state = STATE.NUM_STATES;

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
    public ClassicGameMode(PlayerController play, TrackController track, ObstacleController obstacle, ExplosionController explode, TileController tiles, ColourController colour, ResetHandler reset, System.Action onGameOver) 
        : base(play, track, obstacle, explode, tiles, reset, onGameOver) {
    	m_levelController = new ClassicLevelController(play, track.TrackSectionPicker, colour, obstacle);
    }

    /**
     * @brief Getter for the game time
     * @return The gameTime
     */
    public float GameTime {
        get { return m_gameTime; }
    }

    /**
     * @brief Getter for the gates passed this run
     * @return The gate count
     */
    public int GateCount {
        get { return m_levelController.GateCount; }
    }

    /**
     * @brief Getter for if the game is currently being played.
     * @return Is the game being played.
     */
    public override bool InPlay {
        get { return m_state == STATE.IN_PLAY; }
    }

    /**
     * @brief Queries if it is possible to restart the game
     * @return Can the game be restarted
     */
    public override bool CanBeRestarted() {
        // Restart is refused while the intro sequence runs or a track reset is pending, so the
        // reset sequence cannot be started twice over itself.
        return m_state != STATE.PRE_INTRO && m_state != STATE.INTRO && !m_resetHandler.ResetPending;
    }

    /**
     * @brief Queries if it is possible to pause the game
     * @return Can the game be paused
     */
    public override bool CanBePaused() {
        return m_state == STATE.IN_PLAY && !m_resetHandler.ResetPending;
    }

    /**
     * @brief Restart the game mode
     */
    public override void RestartGame() {
        // From IN_PLAY the run is exploded first and RESTARTING waits RESTART_TIME; from any other
        // state the pre-intro begins at once.
        if(CanBeRestarted()) {
            switch(m_state) {
                case STATE.IN_PLAY:
                    Restart();
                    break;
                default:
                    StartPreIntro();
                    break;
            }
        }
    }

    /**
     * @brief Ends the game mode without any feedback, used currently only to reset the game where there is a panic with restarting before pause is available
     */
    public override void ForceDummyGameOver() {
        // Unlike HandleGameOver this does not call the game over callback, so no run data is
        // submitted.
        HandleSystemsGameOver(MAX_SPEED);
        SwitchState(STATE.GAME_OVER);
    }

    /**
     * @brief Starts the restart sequence
     */
    private void Restart() {
        HandleSystemsGameOver(MAX_SPEED);
        SwitchState(STATE.RESTARTING);
    }

    /**
     * @brief Starts the pre intro period
     */
    private void StartPreIntro() {
    	// Leftover tiles from the last run are exploded now, so the INTRO wait on AllExploded can
    	// finish.
    	m_explosionController.ForceExplodeAllNotExplodedNow();

		var angles = m_playerController.transform.rotation.eulerAngles;
		// Only yaw is kept, so the player is realigned upright however it was rolled or pitched at
		// the crash.
		m_initialOrientation = Quaternion.Euler(new Vector3(0, angles.y, 0));

        m_playerController.ResetGame(TOTAL_RESET_TIME, m_initialOrientation, 20.0f,  SPEED_INCREMENT, MAX_SPEED, ACCELERATION, FULL_SPEED_INCREMENTS);
        
	    // The handler is removed in HandleSystemsGameOver; every path into this method comes after
	    // that removal or from the start, so it is added once per run.
	    PlayerController.OnPlayerCollided += HandlePlayerCollided;
    	
    	SwitchState(STATE.PRE_INTRO);
    }

    /**
     * @brief Starts the intro period
     */
    private void StartIntro() {
		m_gameTime = 0.0f;
        m_resetHandler.StartReset();
        m_obstacleController.ResetGame();
        // The player's position is read here, after the reset rotation has been running for
        // RESTART_TIME.
        m_trackController.ResetGame(m_playerController.transform.position, m_initialOrientation, m_playerController.Speed, GAME_RESET_TIME, m_levelController);

        SwitchState(STATE.INTRO);
    }

    /**
     * @brief Starts play
     */
    private void Play() {
		// Tiles thrown in the last explosion that are off camera are cleared before play resumes.
		m_explosionController.ClearUnAquiredExplodedTiles(Camera.main);
        m_playerController.Play();
		m_levelController.Play();
    	SwitchState(STATE.IN_PLAY);
    }

    /**
     * @brief Updates the game mode object
     * @param[in] delta The delta time of the frame
     */
    public override void Update(float delta) {
    	m_stateTimer += delta;

        // The level controller is updated in every state; it only counts down while it is
        // IN_LEVEL.
        m_levelController.Update(delta);
    	
    	switch(m_state) {
        	case STATE.RESTARTING: { 
                if(m_stateTimer >= RESTART_TIME) {
                    StartPreIntro();
                }
                break;
            }
            case STATE.PRE_INTRO: { 
                if(m_stateTimer >= RESTART_TIME) {
                    StartIntro();
                }
                break;
            }
            case STATE.INTRO: {
                // Play waits for all three resets; if any of them never completes, the mode stays
                // in INTRO.
                if(m_playerController.ResetComplete && m_trackController.ResetComplete && m_explosionController.AllExploded) {
                    Play();
                }
                break;
            }
            case STATE.IN_PLAY: {
            	// The game time is the time spent in IN_PLAY, because the state timer was zeroed
            	// on entry.
            	m_gameTime = m_stateTimer;
                // This uses Time.deltaTime rather than the delta passed in.
                EquivalentDevice.Update(Time.deltaTime);
                break;
            }
        }
    }

    /**
     * @brief Switches the internal state and resets the state timer
     * @param[in] newState The STATE to enter
     */
    private void SwitchState(STATE newState) {
        m_stateTimer = 0;
        m_state = newState;
    }

    /**
     * @brief Explodes any obstacle collided with, ending the game
     * @param[in] collider The collider hit
     */
    private void HandlePlayerCollided(Collider collider) {
        if(m_state == STATE.IN_PLAY) {
            // Only colliders whose parent holds an Obstacle end the run; anything else touched is
            // ignored. The collider must have a parent transform.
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
        // The state changes before the callback, so the submitted run data sees a finished game
        // and later collisions are ignored.
        SwitchState(STATE.GAME_OVER);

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
        // Off-screen explosion entries are kept, so the whole track is shown exploding.
        m_explosionController.ClearOffscreenEntries = false;

        m_playerController.HandleGameOver();
        m_levelController.HandleGameOver();    
        m_trackController.HandleGameOver(m_playerController.transform, explosionPropogationSpeed, 30);
        m_obstacleController.Explode(m_playerController.transform, explosionPropogationSpeed, 30);
        // Unsubscribing here stops repeated collisions from calling game over again while debris
        // is still flying.
        PlayerController.OnPlayerCollided -= HandlePlayerCollided;
    }

    /**
     * @brief Handles the stats of the game mode when the game ends
     * @param[in] gameStatsController The reference to the game stats controller for this session
     */
    public override void SubmitRunData(GameStatsController gameStatsController) {
		gameStatsController.SubmitTime(m_gameTime);
		gameStatsController.SubmitClassicGates(m_levelController.GateCount);
    }
}
