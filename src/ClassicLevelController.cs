using UnityEngine;

/** 
 * @file ClassicLevelController.cs
 * @brief Controlls the classic level
 */
public class ClassicLevelController : ILevelTransitionController {

    ///< Time between level changes
	public const  float LEVEL_CHANGE_TIME = 20.0f;

    ///< The fov of the presentation sequence
    public const float LEVEL_CHANGE_FOV = 145.0f;

    ///< The PlayerController in use
	private PlayerController m_playerController;

    ///< The TrackSectionPicker used for track spawning
	private TrackSectionPicker m_trackPicker;

    ///< The ColourController used
	private ColourController m_colourController;

    ///< The ObstacleController used
	private ObstacleController m_obstacleController;

    ///< The internal state
    private enum STATE { IN_LEVEL, WAITING_FOR_TRANSITION, IN_TRANSITION, GAME_OVER, NUM_STATES }

    ///< Initial state
    private STATE m_state = STATE.GAME_OVER;

    ///< The time to the next transitions
	private float m_timer;

    ///< The initial hue value used by the ColourController
	private float m_initialHue;

    ///< The length of the area for which transitions can occur
	private float m_interLevelSequenceLength;

    ///< The buffer distance between an active component being visible and transitioning
	private float m_spawnBufferLength;
	

    ///< The number of gates the player passed through
	private int m_gateCounter;

    /** 
     * @brief Constructor
     * @param[in] playerController The PlayerController used
     * @param[in] trackPicker The TrackSectionPicker used for track spawning
     * @param[in] colourController The ColourController used
     * @param[in] obstacleController The ObstacleController used
     */
    public ClassicLevelController(PlayerController playerController, TrackSectionPicker trackPicker, ColourController colourController, ObstacleController obstacleController) {
    	m_playerController = playerController;
    	m_trackPicker = trackPicker;
    	m_colourController = colourController;
    	m_obstacleController = obstacleController;
    	// The base hue is read once, so each Play fades back to the starting colour.
    	m_initialHue = m_colourController.BaseColour.ToHSV().H;
    	// Two track sections are used both as the spawn lead distance and as the length of the
    	// inter-level sequence.
    	m_spawnBufferLength = trackPicker.TrackSectionLength * 2.0f;
    	m_interLevelSequenceLength = trackPicker.TrackSectionLength * 2.0f;
        // These static events are never unsubscribed, so this controller stays subscribed for as
        // long as the events exist.
        TrackSectionSequence.OnSequenceTraversalStarted += HandleSequenceTraversalStarted;
        TrackSectionSequence.OnSequenceBegin += HandleSequenceBegin;
    }
    
    /** 
     * @brief Getter for the number of classic gates passed
     * @return Number of gates passed
     */
    public int GateCount {
    	get { return m_gateCounter; }
    }
	
    /**
	 * @brief Starts classic level, entering the IN_LEVEL state
     */
    public void Play() {
    	m_state = STATE.IN_LEVEL;
    	// The timer is computed before the colour reset and uses the speed already reset by the
    	// player controller.
    	ResetTimer();
    	LevelControllerCommon.ResetColours(m_colourController, m_initialHue);
    	m_gateCounter = 0;
	}

    /**
	 * @brief Handles game over, entering the GAME_OVER state
	 */
    public void HandleGameOver() {
    	m_state = STATE.GAME_OVER;
    }

    /**
	 * @brief Updates the classic level controller
	 * @param[in] delta The delta time of the frame
	 */
    public void Update(float delta) {
	    switch(m_state) {
			case STATE.IN_LEVEL: {
				// Only IN_LEVEL counts down; while waiting or in a transition the timer holds
				// still.
				m_timer-=delta;			
				break;
			}
		}
    }

    /**
	 * @brief Implementation of ILevelTransitionController
	 */
    public int TrackSectionsUntilTransition() {
		float distance = m_playerController.Speed.DistanceThatWillBeCovered(m_timer);
    	// Partial sections are dropped, so 95 units of distance at a section length of 20 gives 4
    	// sections.
    	return (int)Mathf.Floor(distance/m_trackPicker.TrackSectionLength);
    }

    /**
	 * @brief Implementation of ILevelTransitionController
	 */
	public TrackSectionSequencesData.SPECIAL_SEQUENCE TransitionSequence() {
		return TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_CLASSIC;
    }

    /**
	 * @brief Implementation of ILevelTransitionController
	 */
    public bool ShowStraightSequenceBeforeTransition() {
        return false;
    }

    /**
     * @brief Responds to a track section sequence beginning and enters the WAITING_FOR_TRANSITION state if required
     * @param[in] sequence The TrackSectionSequence that began
     */
	private void HandleSequenceBegin(TrackSectionSequence sequence) {
		switch(m_state) {
			case STATE.IN_LEVEL: {
				// When the inter-level sequence is spawned, the timer restarts for the following
				// level.
				if(m_trackPicker.Matches(sequence, TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_CLASSIC)) {
					m_state = STATE.WAITING_FOR_TRANSITION;
					ResetTimer();
				}
				break;
			}
		}
	}

    /** 
     * @brief Resets the timer based on the spawn buffer, speed increase time and trasition sequence length
     */
	private void ResetTimer() {
		var controller = m_playerController.Speed;

		float sequenceSpawnBufferTime = controller.TimeToCoverDistance(m_spawnBufferLength, controller.Current, controller.Current);
		float speedincreaseTime = controller.TimeToCoverDistance(m_interLevelSequenceLength/2.0f, controller.Current, controller.NextTargetSpeed());
		// The gate sequence is spawned early by the buffer time plus the ramp time. For example,
		// 20 s minus 2 s minus 1 s leaves 17 s, so gates come about every LEVEL_CHANGE_TIME.
		m_timer = LEVEL_CHANGE_TIME - sequenceSpawnBufferTime - speedincreaseTime;
	}
	
    /**
     * @brief Responds to the traversal of a sequence starting, entering IN_TRANSITION state if currently WAITING_FOR_TRANSITION
     * @param[in] sequence The TrackSectionSequence that is starting
     */
	private void HandleSequenceTraversalStarted(TrackSectionSequence sequence) {
    	switch(m_state) {
			case STATE.WAITING_FOR_TRANSITION: {
	            if(m_trackPicker.Matches(sequence, TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_CLASSIC)) {
					m_state = STATE.IN_TRANSITION;
					StartTransition();
					// Gates are counted only when their sequence starts being traversed, not when
					// it is spawned.
					m_gateCounter += 1;
				}
				break;
			}
			case STATE.IN_TRANSITION: {
				// The next sequence traversed after a gate returns to IN_LEVEL, whatever that
				// sequence is.
				m_state = STATE.IN_LEVEL;
				break;
			}
		}
	}
	
	/**
     * @brief Controlls the speed and colour increase and refreshes the difficulty levels
	 */
	private void StartTransition() {
		m_playerController.Speed.IncreaseSpeed();
		
		// Uses the speed after the increase. The 1.4 factor stretches the tween beyond the time
		// needed to cross the sequence, for example 40/20*1.4 = 2.8 s.
		float transitionTime = m_interLevelSequenceLength/m_playerController.Speed.Current *1.4f; // NOTE: taken directly from sequence length, safest in case track section factory changes length of inter level section

		LevelControllerCommon.StartTransition(m_playerController, m_colourController, LEVEL_CHANGE_FOV, transitionTime);
		LevelControllerCommon.RefreshDifficultyLevels(m_trackPicker, m_obstacleController);
	}
}
