using UnityEngine;

/** 
 * @file InputEntry.cs
 * @brief Individual input item contained in a circular buffer, a group of these enables accurately quantising input over time.
 */
public class InputEntry {

    ///< The movement rate indicated by the input, positive right negative left.
	private float m_movementRate;

    ///< THe duration this rate was kept.
	private float m_duration;

    /**
     * @brief Constructor
     * @param[in] movementRate The movement rate indicated by the input, positive right negative left.
     */
    public InputEntry(float movementRate) {
		m_movementRate = movementRate;
		// A new entry starts with the frame it was created in, so its duration is never zero.
		m_duration = Time.deltaTime;
	}
	
	/**
	 * @brief Getter for the movement rate
	 * @return The movementRate
	 */
    public float MovementRate {
		get { return m_movementRate; }
	}

	/**
	 * @brief Getter for the duration
	 * @return The duration
	 */
    public float Duration {
		get { return m_duration; }
	}
	
	/**
	 * @brief Updates The internal duration with the delta time of the current frame
	 */
    public void Update() {
		// Each call adds one more frame to the same unchanged input.
		m_duration += Time.deltaTime;
	}
}
