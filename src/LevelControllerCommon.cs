using UnityEngine;
using DG.Tweening;

/** 
 * @file LevelControllerCommon.cs
 * @brief Common functionality shared between ILevelTransitionController's
 */
public static class LevelControllerCommon {
    ///< The maximum difficulty allowable
    public const int DIFFICULTY_MAX = 3;

    ///< The hue increment between two colour indexes
    public const float  COLOUR_HUE_INREMENT = 190.0f;

    ///< The time taken to initially transition the colours on run start
    public const float INITIAL_HUE_TRANSITION_TIME = 4.0f;

    /**
     * @brief Transitions the ColourController back to initial hue value
     * @param[in] colourController The ColourController to control
     * @param[in] hue The hue to transition back too
     */
    public static void ResetColours(ColourController colourController, float hue) {
        // This tweens from the current hue over 4 s and is not cancelled if another hue tween is
        // running.
        DOTween.To(()=> { return colourController.Hue; }, x => colourController.Hue = x, hue, INITIAL_HUE_TRANSITION_TIME);
    }

    /**
     * @brief Starts the presentation seuqence, including transition hue and camera fov
     * @param[in] playerController The PlayerController that will handle speed increase
     * @param[in] colourController The ColourController that will change the global hue
     * @param[in] transitionFOV The fov to transition to, before returning to 100.0f
     * @param[in] transitionTime The time in seconds for the transition sequence
     */
    public static void StartTransition(PlayerController playerController, ColourController colourController, float transitionFOV, float transitionTime) {
        // The hue can pass 360 each gate: 0, 190, 380 and so on. ColourController takes these
        // growing values.
        DOTween.To(()=> { return colourController.Hue; }, x => colourController.Hue = x, colourController.Hue + COLOUR_HUE_INREMENT, transitionTime);

        Sequence sequence = DOTween.Sequence();

        sequence.Append(DOTween.To(()=> { return Camera.main.fieldOfView; }, x => Camera.main.fieldOfView = x, transitionFOV, transitionTime/2.0f));
        // The field of view returns to a fixed 100, not to its value before the transition.
        sequence.Append(DOTween.To(()=> { return Camera.main.fieldOfView; }, x => Camera.main.fieldOfView = x, 100.0f, transitionTime/2.0f));
        sequence.Play();
    }

    /** 
     * @brief Responsible for controlling track and obstacle difficulty
     * @param[in] trackPicker The track picker that will be used by the tracks for spawning
     * @param[in] obstacleController The obstacle controller that will be used for spawning
     */
    public static void RefreshDifficultyLevels(TrackSectionPicker trackPicker, ObstacleController obstacleController) {
        // The first gate raises both track and obstacle difficulty from EASY.
        if(trackPicker.Difficulty == TRACK_PICKER_DIFFICULTY.EASY && obstacleController.Difficulty == OBSTACLE_DIFFICULTY.EASY) {
            trackPicker.Difficulty += 1;
            obstacleController.Difficulty += 1;
        }
        
        else if((int)trackPicker.Difficulty <= (int)obstacleController.Difficulty) {
            // Once track difficulty is at max and not ahead of obstacles, no change is made, even
            // if obstacles could still rise.
            if(trackPicker.Difficulty < (TRACK_PICKER_DIFFICULTY)DIFFICULTY_MAX) {
                trackPicker.Difficulty += 1;
            }
        }
        else if(obstacleController.Difficulty < (OBSTACLE_DIFFICULTY)DIFFICULTY_MAX) {
            obstacleController.Difficulty += 1;
        }
    }
}
