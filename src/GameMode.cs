using System;
using UnityEngine;

/** 
 * @file GameMode.cs
 * @brief Abstract parent for a game mode
 */

 public abstract class GameMode {

    ///< Reset time for after a gameover point, used to reset the tracks and obstacles after gates etc.
    public const float GAME_RESET_TIME = 1.75f;

    ///< Reset time for after a restart or restart button pressed
    public const float RESTART_TIME = 0.5f;

    ///< Rest time for between two track sections (zebra crossing style route), invisble to player
    public const float GRID_TRANSITION_RESET_TIME = 0.5f;

    ///< The total reset time, the time it takes to both reset the tracks and move the player back to the start
    public const float TOTAL_RESET_TIME = GRID_TRANSITION_RESET_TIME + GAME_RESET_TIME;

    ///< Reference to the player controller
	protected PlayerController m_playerController;

    ///< Reference to the track controller
	protected TrackController m_trackController;

    ///< Reference to the obstacle controller
	protected ObstacleController m_obstacleController;

    ///< Reference to the explosion controller
	protected ExplosionController m_explosionController;

    ///< Reference to the tile controller
	protected TileController m_tileController;

    ///< Reference to the reset handler
	protected ResetHandler m_resetHandler; 

	///< Callback for when game ends
	protected System.Action m_onGameOver;

	/**
	 * @brief Getter for if the game is currently being played.
	 * @return Is the game being played.
	 */
	public abstract bool InPlay { get; }

	/**
	 * @brief Queries if it is possible to restart the game
	 * @return Can the game be restarted
	 */
	public abstract bool CanBeRestarted(); 

	/**
	 * @brief Queries if it is possible to pause the game
	 * @return Can the game be paused
	 */
	public abstract bool CanBePaused();        

	/**
	 * @brief Restart the game mode
	 */
    public abstract void RestartGame();  

	/**
	 * @brief Ends the game mode without any feedback, used currently only to reset the game where there is a panic with restarting before pause is available
	 */
    public abstract void ForceDummyGameOver();   

	/**
	 * @brief Updates the game mode object
	 * @param[in] delta The delta time of the frame
	 */
    public abstract void Update(float delta); 

	/**
	 * @brief Handles the stats of the game mode when the game ends
	 * @param[in] gameStatsController The reference to the game stats controller for this session
	 */
    public abstract void SubmitRunData(GameStatsController gameStatsController);

	/** 
     * @brief Constructor
     * @param[in] play The PlayerController for this session
     * @param[in] track The TrackController for this session
     * @param[in] obstacle The ObstacleController for this session
     * @param[in] explode The ExplosionController for this session
     * @param[in] tiles The TileController for this session
     * @param[in] reset The ResetHandler for this session
     * @param[in] onGameOver The callback function when the game ends
     */
    public GameMode(PlayerController play, TrackController track, ObstacleController obstacle, ExplosionController explode, TileController tiles, ResetHandler reset, System.Action onGameOver) {
    	// Derived modes read these fields directly, so they must all be set before a derived
    	// constructor uses them.
    	m_playerController = play;
    	m_trackController = track;
    	m_obstacleController = obstacle;
    	m_explosionController = explode;
    	m_tileController = tiles;
    	m_resetHandler = reset;
    	m_onGameOver = onGameOver;
    }
}
