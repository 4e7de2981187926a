/** 
 * @file TRACK_PICKER_DIFFICULTY.cs
 * @brief The difficulty levels the TrackSectionPicker chooses sequences by, compared as ints with a sequence's difficulty.
 */
public enum TRACK_PICKER_DIFFICULTY { EASY = 0, MEDIUM, HARD, VERY_HARD }
