using UnityEngine;

/** 
 * @file SpeedController.cs
 * @brief The run speed: a current speed ramping at a constant acceleration towards a target raised a step a level.
 */
public class SpeedController {

    ///< The speed now, in units a second
    private float m_current;

    ///< The speed being ramped towards
    private float m_target;

    ///< The speed at reset
    private float m_base;

    ///< The target increase for each level
    private float m_increment;

    ///< The highest target
    private float m_max;

    ///< The rate of change of speed, in units a second squared
    private float m_acceleration;

    ///< The number of increments before the target goes to the maximum
    private int m_fullSpeedIncrements;

    ///< The number of increments since reset
    private int m_increments;

    /**
     * @brief Getter for the current speed
     * @return The current speed
     */
    public float Current {
        get { return m_current; }
    }

    /**
     * @brief Getter for the target speed, used for all planning
     * @return The target speed
     */
    public float Target {
        get { return m_target; }
    }

    /**
     * @brief Getter for how far the ramp is to the target, 1 when up to speed
     * @return Current / Target
     */
    public float UpToSpeedFactor {
        get { return m_target > 0.0f ? m_current / m_target : 1.0f; }
    }

    /**
     * @brief Getter for the target relative to the speed at reset
     * @return Target / initial speed
     */
    public float TargetRelativeToBase {
        get { return m_base > 0.0f ? m_target / m_base : 1.0f; }
    }

    /**
     * @brief Resets for a new run; Current and Target both start at the initial speed
     * @param[in] initialSpeed The speed at the start
     * @param[in] speedIncrement The target increase for each level
     * @param[in] maxSpeed The highest target
     * @param[in] acceleration The rate of change of speed
     * @param[in] fullSpeedIncrements The number of increments after which the next goes to maxSpeed
     */
    public void Reset(float initialSpeed, float speedIncrement, float maxSpeed, float acceleration, int fullSpeedIncrements) {
        m_current = initialSpeed;
        m_target = initialSpeed;
        m_base = initialSpeed;
        m_increment = speedIncrement;
        m_max = maxSpeed;
        m_acceleration = acceleration;
        m_fullSpeedIncrements = fullSpeedIncrements;
        m_increments = 0;
    }

    /**
     * @brief Ramps the current speed towards the target
     * @param[in] deltaTime The time of the frame
     */
    public void Update(float deltaTime) {
        // Without an acceleration the change is immediate, as the closed forms below assume.
        m_current = m_acceleration > 0.0f ? Mathf.MoveTowards(m_current, m_target, m_acceleration * deltaTime) : m_target;
    }

    /**
     * @brief The target the next IncreaseSpeed sets, changing nothing: one increment while fewer than
     * fullSpeedIncrements have been made, then the maximum, never above the maximum. Classic: 21 ... 26, then 40.
     * @return The next target speed
     */
    public float NextTargetSpeed() {
        return m_increments < m_fullSpeedIncrements ? Mathf.Min(m_target + m_increment, m_max) : m_max;
    }

    /**
     * @brief Raises the target to NextTargetSpeed; the current speed ramps there in Update
     */
    public void IncreaseSpeed() {
        m_target = NextTargetSpeed();
        m_increments += 1;
    }

    /**
     * @brief The time to cover a distance from the current speed ramping to the target
     * @param[in] distance The distance
     * @return The time in seconds
     */
    public float TimeToCoverDistance(float distance) {
        return TimeToCoverDistance(distance, m_current, m_target);
    }

    /**
     * @brief The time to cover a distance while the speed ramps from one speed to another at the acceleration, then holds.
     * For example 20 units from 20 to 21 at 0.5 takes about 0.99 s, and 40 units at 20 takes 2 s.
     * @param[in] distance The distance
     * @param[in] fromSpeed The speed at the start
     * @param[in] toSpeed The speed ramped to
     * @return The time in seconds
     */
    public float TimeToCoverDistance(float distance, float fromSpeed, float toSpeed) {
        if(distance <= 0.0f) {
            return 0.0f;
        }
        fromSpeed = Mathf.Max(fromSpeed, 0.0f);
        toSpeed = Mathf.Max(toSpeed, 0.0f);
        float rampTime = RampTime(fromSpeed, toSpeed);
        float rampDistance = (fromSpeed + toSpeed) * 0.5f * rampTime;

        if(distance > rampDistance) {
            return toSpeed > 0.0f ? rampTime + (distance - rampDistance) / toSpeed : Mathf.Infinity;
        }
        // Within the ramp: fromSpeed*t + a*t*t/2 = distance, with a negative when slowing down.
        float a = toSpeed > fromSpeed ? m_acceleration : -m_acceleration;
        return (Mathf.Sqrt(Mathf.Max(fromSpeed * fromSpeed + 2.0f * a * distance, 0.0f)) - fromSpeed) / a;
    }

    /**
     * @brief The distance covered in a time from the current speed ramping to the target, the inverse of TimeToCoverDistance
     * @param[in] time The time in seconds
     * @return The distance, 0 for no time
     */
    public float DistanceThatWillBeCovered(float time) {
        if(time <= 0.0f) {
            return 0.0f;
        }
        float rampTime = RampTime(m_current, m_target);
        if(time >= rampTime) {
            return (m_current + m_target) * 0.5f * rampTime + (time - rampTime) * m_target;
        }
        float a = m_target > m_current ? m_acceleration : -m_acceleration;
        return m_current * time + 0.5f * a * time * time;
    }

    /**
     * @brief The time to ramp between two speeds
     * @param[in] fromSpeed The speed at the start
     * @param[in] toSpeed The speed at the end
     * @return The time, 0 without an acceleration
     */
    private float RampTime(float fromSpeed, float toSpeed) {
        return m_acceleration > 0.0f ? Mathf.Abs(toSpeed - fromSpeed) / m_acceleration : 0.0f;
    }
}
