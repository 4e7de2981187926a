/** 
 * @file OBSTACLE_DIFFICULTY.cs
 * @brief The difficulty levels the ObstacleController chooses layouts by, compared as ints with a layout's difficulty.
 */
public enum OBSTACLE_DIFFICULTY { EASY = 0, MEDIUM, HARD, VERY_HARD }
