using UnityEngine;

/** 
 * @file RushLevelController.cs
 * @brief Controlls the rush level: gates every LEVEL_CHANGE_TIME, each led in by a straight section
 */
public class RushLevelController : ILevelTransitionController {

    ///< Time between level changes
    public const float LEVEL_CHANGE_TIME = 10.0f;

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

    ///< The time to the next transition
    private float m_timer = LEVEL_CHANGE_TIME;

    ///< The initial hue value used by the ColourController
    private float m_initialHue;

    ///< The length of the rush gate sequence
    private float m_interLevelSequenceLength;

    ///< The buffer distance between an active component being visible and transitioning
    private float m_spawnBufferLength;

    ///< Has the straight lead-in been asked for since the last gate
    private bool m_leadInLaid;

    ///< The number of gates the player passed through
    private int m_gateCounter;

    /** 
     * @brief Constructor
     * @param[in] playerController The PlayerController used
     * @param[in] trackPicker The TrackSectionPicker used for track spawning
     * @param[in] colourController The ColourController used
     * @param[in] obstacleController The ObstacleController used
     */
    public RushLevelController(PlayerController playerController, TrackSectionPicker trackPicker, ColourController colourController, ObstacleController obstacleController) {
        m_playerController = playerController;
        m_trackPicker = trackPicker;
        m_colourController = colourController;
        m_obstacleController = obstacleController;
        m_initialHue = m_colourController.BaseColour.ToHSV().H;
        m_spawnBufferLength = trackPicker.TrackSectionLength * 2.0f;
        // Both controllers stay subscribed; each acts only on its own gate sequence and outside
        // GAME_OVER.
        TrackSectionSequence.OnSequenceTraversalStarted += HandleSequenceTraversalStarted;
        TrackSectionSequence.OnSequenceBegin += HandleSequenceBegin;
    }

    /** 
     * @brief Getter for the number of rush gates passed
     * @return Number of gates passed
     */
    public int GateCount {
        get { return m_gateCounter; }
    }

    /**
     * @brief Starts the rush level, entering the IN_LEVEL state
     */
    public void Play() {
        m_state = STATE.IN_LEVEL;
        m_leadInLaid = false;
        ResetTimer();
        LevelControllerCommon.ResetColours(m_colourController, m_initialHue);
        m_gateCounter = 0;
    }

    /**
     * @brief Handles game over, entering the GAME_OVER state
     */
    public void HandleGameOver() {
        m_state = STATE.GAME_OVER;
        // Sections picked before the next Play (the intro) get a whole level, not a stale gate.
        m_leadInLaid = false;
        m_timer = LEVEL_CHANGE_TIME;
    }

    /**
     * @brief Updates the rush level controller
     * @param[in] delta The delta time of the frame
     */
    public void Update(float delta) {
        if(m_state == STATE.IN_LEVEL) {
            m_timer -= delta;
        }
    }

    /**
     * @brief Implementation of ILevelTransitionController. Once one section or less is left, 1 is
     * returned once, so the picker lays the straight lead-in, and then 0, so the gate follows it.
     */
    public int TrackSectionsUntilTransition() {
        if(m_leadInLaid) {
            return 0;
        }
        float distance = m_playerController.Speed.DistanceThatWillBeCovered(m_timer);
        int sections = (int)Mathf.Floor(distance/m_trackPicker.TrackSectionLength);
        if(sections <= 1) {
            m_leadInLaid = true;
            return 1;
        }
        return sections;
    }

    /**
     * @brief Implementation of ILevelTransitionController
     */
    public TrackSectionSequencesData.SPECIAL_SEQUENCE TransitionSequence() {
        return TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH;
    }

    /**
     * @brief Implementation of ILevelTransitionController
     */
    public bool ShowStraightSequenceBeforeTransition() {
        return true;
    }

    /**
     * @brief Responds to a track section sequence beginning; the gate being laid restarts the timer for the next level
     * @param[in] sequence The TrackSectionSequence that began
     */
    private void HandleSequenceBegin(TrackSectionSequence sequence) {
        if(m_state == STATE.IN_LEVEL && m_trackPicker.Matches(sequence, TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH)) {
            m_state = STATE.WAITING_FOR_TRANSITION;
            m_leadInLaid = false;
            ResetTimer();
        }
    }

    /** 
     * @brief Resets the timer based on the spawn buffer, speed increase time and the gate sequence's own length
     */
    private void ResetTimer() {
        var controller = m_playerController.Speed;
        m_interLevelSequenceLength = m_trackPicker.Length(TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH) * m_trackPicker.TrackSectionLength;

        float sequenceSpawnBufferTime = controller.TimeToCoverDistance(m_spawnBufferLength, controller.Current, controller.Current);
        float speedIncreaseTime = controller.TimeToCoverDistance(m_interLevelSequenceLength/2.0f, controller.Current, controller.NextTargetSpeed());
        m_timer = LEVEL_CHANGE_TIME - sequenceSpawnBufferTime - speedIncreaseTime;
    }

    /**
     * @brief Responds to the traversal of a sequence starting: the gate starts the transition and counts, the next sequence returns to IN_LEVEL
     * @param[in] sequence The TrackSectionSequence that is starting
     */
    private void HandleSequenceTraversalStarted(TrackSectionSequence sequence) {
        switch(m_state) {
            case STATE.WAITING_FOR_TRANSITION: {
                if(m_trackPicker.Matches(sequence, TrackSectionSequencesData.SPECIAL_SEQUENCE.INTER_LEVEL_RUSH)) {
                    m_state = STATE.IN_TRANSITION;
                    StartTransition();
                    m_gateCounter += 1;
                }
                break;
            }
            case STATE.IN_TRANSITION: {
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

        float transitionTime = m_interLevelSequenceLength/m_playerController.Speed.Current * 1.4f;

        LevelControllerCommon.StartTransition(m_playerController, m_colourController, ClassicLevelController.LEVEL_CHANGE_FOV, transitionTime);
        LevelControllerCommon.RefreshDifficultyLevels(m_trackPicker, m_obstacleController);
    }
}
