using System.Collections.Generic;
using UnityEngine;

/** 
 * @file ResetHandler.cs
 * @brief Clears the last run away once a new one has started: its track sections, sequences, obstacles and thrown tiles
 */
public class ResetHandler {

    ///< Reference to the track controller
	private TrackController 	m_trackController;

    ///< Reference to the obstacle pools
	private ObstaclesData 		m_obstaclesData;

    ///< Reference to the explosion controller
	private ExplosionController m_explosionController;

    ///< Reference to the grid behind the UI
	private BackgroundGrid 		m_uiGrid;

    ///< The track sections of the last run, still in use
	private List<TrackSection> 	m_sections = new List<TrackSection>();

    ///< The sequences of the last run that were still shown
	private List<TrackSectionSequence> m_sequences = new List<TrackSectionSequence>();

    ///< The obstacles of the last run, still taken from the pools
	private List<Obstacle> 		m_obstacles = new List<Obstacle>();

    ///< Counts the resets, so a timer left from an earlier reset does nothing
	private int 				m_resetCount;

    ///< Whether the last run is still to be cleared away
	private bool 				m_resetPending;

    /** 
     * @brief Constructor
     * @param[in] trackController The TrackController for this session
     * @param[in] obstaclesData The ObstaclesData for this session
     * @param[in] explosionController The ExplosionController for this session
     * @param[in] uiGrid The BackgroundGrid for this session
     */
	public ResetHandler(TrackController trackController, ObstaclesData obstaclesData, ExplosionController explosionController, BackgroundGrid uiGrid) {
		m_trackController = trackController;
		m_obstaclesData = obstaclesData;
		m_explosionController = explosionController;
		m_uiGrid = uiGrid;
	}

    /** 
     * @brief Getter for whether the last run is still to be cleared away
     * @return True from StartReset until the clear up is done
     */
	public bool ResetPending {
		get { return m_resetPending; }
	}

    /** 
     * @brief Takes note of the last run, just before the track and obstacles are reset, and clears it away once it is off screen: after GameMode.GAME_RESET_TIME and the grid's reset transition of GameMode.GRID_TRANSITION_RESET_TIME
     */
	public void StartReset() {
		if(m_resetPending) {
			// A reset over a pending one clears the older run away at once.
			CompleteReset();
		}

		// The track only forgets these on reset and nothing else returns them to their pools.
		m_sections.AddRange(m_trackController.CurrentSections);
		AddSequence(m_trackController.CurrentSequence);
		if(m_trackController.PreviousStillActiveSequences != null) {
			foreach(TrackSectionSequence sequence in m_trackController.PreviousStillActiveSequences) {
				AddSequence(sequence);
			}
		}
		m_obstacles.AddRange(m_obstaclesData.AquiredObstacles);

		m_resetPending = true;
		int reset = ++m_resetCount;
		Timer.DelayedCall(GameMode.GAME_RESET_TIME, () => StartGridTransition(reset));
	}

    /** 
     * @brief Notes a sequence of the last run if it is still shown
     * @param[in] sequence The sequence (may be null)
     */
	private void AddSequence(TrackSectionSequence sequence) {
		if(sequence != null && sequence.Visible && !m_sequences.Contains(sequence)) {
			m_sequences.Add(sequence);
		}
	}

    /** 
     * @brief Once the new track is laid, brings the grid to its colour over the reset transition, then clears up
     * @param[in] reset The reset the timer belongs to
     */
	private void StartGridTransition(int reset) {
		if(reset == m_resetCount && m_resetPending) {
			if(m_uiGrid != null) {
				m_uiGrid.Transition(m_uiGrid.Colour, GameMode.GRID_TRANSITION_RESET_TIME);
			}
			Timer.DelayedCall(GameMode.GRID_TRANSITION_RESET_TIME, () => { if(reset == m_resetCount && m_resetPending) CompleteReset(); });
		}
	}

    /** 
     * @brief Hides the last run's sections and sequences, returns its obstacles and the thrown tiles out of view to their pools
     */
	private void CompleteReset() {
		// Anything the new run has taken up in the meantime is left alone.
		List<TrackSection> currentSections = m_trackController.CurrentSections;
		foreach(TrackSection section in m_sections) {
			if(section != null && !currentSections.Contains(section)) {
				section.Hide();
			}
		}

		TrackSectionSequence currentSequence = m_trackController.CurrentSequence;
		List<TrackSectionSequence> activeSequences = m_trackController.PreviousStillActiveSequences;
		foreach(TrackSectionSequence sequence in m_sequences) {
			if(sequence != currentSequence && (activeSequences == null || !activeSequences.Contains(sequence))) {
				sequence.Hide();
			}
		}

		// Only obstacles still taken are released, so none is put in its free pool twice.
		List<Obstacle> aquired = m_obstaclesData.AquiredObstacles;
		foreach(Obstacle obstacle in m_obstacles) {
			if(aquired.Contains(obstacle)) {
				m_obstaclesData.ReleaseObstacle(obstacle);
			}
		}

		m_sections.Clear();
		m_sequences.Clear();
		m_obstacles.Clear();

		m_explosionController.ClearUnAquiredExplodedTiles(Camera.main);
		// Game over kept off screen entries so the whole track was seen exploding; the new run
		// saves its physics tiles again.
		m_explosionController.ClearOffscreenEntries = true;
		m_resetPending = false;
	}
}
