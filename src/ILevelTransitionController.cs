/** 
 * @file ILevelTransitionController.cs
 * @brief Tells the TrackSectionPicker when and how a level transition (gate) is laid.
 */
public interface ILevelTransitionController {

    /**
     * @brief Whole track sections still to lay before the transition sequence
     * @return The sections left; zero or fewer means the transition sequence is laid now
     */
    int TrackSectionsUntilTransition();

    /**
     * @brief The special sequence used as the transition
     * @return The transition sequence
     */
    TrackSectionSequencesData.SPECIAL_SEQUENCE TransitionSequence();

    /**
     * @brief Whether one "Straight" section is laid just before the transition sequence
     * @return True for a straight lead-in
     */
    bool ShowStraightSequenceBeforeTransition();
}
