using UnityEngine;
using DG.Tweening;
using InControl;

/** 
 * @file PlayerController.cs
 * @brief Controlls the player, handles input, speed and collision messages.
 */
public class PlayerController : MonoBehaviour {

    ///< Default movement rate used by the input system
	private	const float	MOVEMENT_RATE = 6.0f;

    ///< The duration of a frame to read input for
	private	const float	MOVEMENT_SAMPLE_TIME = 0.1f;

    ///< The maximum value that the rule of proportions &/ motion blending can result in, used by roll also. A bit of a magic number used for tweaking
	private	const float MOVEMENT_MAX = 0.6f; // rule of proportion + 2d blend space max

    ///< The number of input frames to sample
	private	const int 	NUM_INPUT_SAMPLES = 10;

    ///< The maximum roll angle during movement.
	private const float MAX_ROLL_ANGLE = 1.25f;
	
	///< The collider centre
	private static readonly Vector3 COLLIDER_CENTRE = new Vector3(0.0f, 1.0f, 0.5f);
	
	///< The collider size when in play
	private static readonly Vector3 IN_PLAY_COLLIDER_SIZE = new Vector3(0.15f, 0.15f, 0.15f);
	
	///< The collider size used after game over
	private static readonly Vector3 GAME_OVER_COLLIDER_SIZE = new Vector3(2.0f, 0.5f, 0.5f);

	///< The collider size for the tile clearer, in the form of a wide but shallow box collider
	private static readonly Vector3 TILE_CLEARER_COLLIDER_SIZE = new Vector3(2.0f, 1.0f, 0.15f);

	///< Callback for when player hits an obstacle
	public delegate void PlayerCollided(Collider collider);

    ///< Callback for player hits an obstacle
	public static PlayerCollided OnPlayerCollided;

    ///< The track controller reference
	private TrackController m_trackController = null;
	
    ///< The speed controller
	private SpeedController m_speed = new SpeedController();

    ///< Is the player currenlty being altered in any way by this component
	private	bool m_updating = false;

    ///< Has the reset sequence of this controller completed in the current game mode
	private bool m_resetComplete = false;

    ///< The buffer of frames for which input is used to calculate the correct position of the player
	private CircularBuffer<InputEntry> m_inputBuffer = new CircularBuffer<InputEntry>(NUM_INPUT_SAMPLES, CircularBuffer<InputEntry>.TYPE.LIFO);

    ///< The last issued orientation from the track controller
	private Quaternion m_lastOrientation = Quaternion.Euler(TrackController.INITIAL_ORIENTATION);

    /**
	 * @brief Getter for the SpeedController
	 * @return The SpeedController
	 */
    public SpeedController Speed {
    	get { return m_speed; }
    }

    /**
	 * @brief Getter for if the player controller's current gamemode has completed the reset sequence
	 * @return True if the reset sequence is complete
	 */
    public bool ResetComplete {
    	get { return m_resetComplete; }
    }

    /**
	 * @brief Unity call back to add the collider, ititialise input buffer and set the orientation to track initial orientation
	 */
    void Awake() {
	    AddPlayerCollider();
    	m_inputBuffer.Clear();
    	gameObject.transform.rotation = Quaternion.Euler(TrackController.INITIAL_ORIENTATION);
    	CreateTileClearer();
    }

    /**
	 * @brief Creates the tile clearer game object and component. This component clears any tiles this player clips through
	 */
    private void CreateTileClearer() {
    	GameObject tileClearer = new GameObject("TileClearer");
    	tileClearer.layer = LayerMask.NameToLayer("TilesOnly");
    	// Parenting the clearer makes it move and turn with the player; the "TilesOnly" layer must
    	// exist.
    	tileClearer.ParentTo(this);
    	tileClearer.transform.localPosition = Vector3.zero;
    	tileClearer.transform.localRotation = Quaternion.identity;
    	BoxCollider collider = tileClearer.AddComponent<BoxCollider>();
    	collider.size = TILE_CLEARER_COLLIDER_SIZE;
    	collider.center = COLLIDER_CENTRE;
    	collider.isTrigger = true;	
    	collider.enabled = true;
    } 

    /**
	 * @brief Postload any time of call back
	 */
    public void PostLoad() {
		m_trackController = GetComponent<TrackController>();
    }

    /**
	 * @brief Resets the player controller, REQUIRED for game running first time between scenes, as not unloaded
	 * @param[in] resetTime The time the player takes to realign with the track
	 * @param[in] initialOrientation The orientation to reset too
	 * @param[in] initialSpeed The initial speed for the current game mode
	 * @param[in] speedIncrment The seed increment for the current game mode
	 * @param[in] maxSpeed The maximum player speed for the current game mode
	 * @param[in] acceleration The accerleration for the current game mode
	 * @param[in] fullSpeedIncrements The full speed increments threshold for the current game mode
	 */
    public void ResetGame(float resetTime, Quaternion initialOrientation, float initialSpeed, float speedIncrment, float maxSpeed, float acceleration, int fullSpeedIncrements) {
    	
    	m_lastOrientation = initialOrientation;
    	// m_resetComplete becomes true only when this tween finishes; Play sets it back to false
    	// for the next reset.
    	transform.DORotate(m_lastOrientation.eulerAngles, resetTime).SetEase(Ease.InOutSine).OnComplete(OnResetCompleted);
    	m_inputBuffer.Clear();

    	m_speed.Reset(initialSpeed, speedIncrment, maxSpeed, acceleration,fullSpeedIncrements);
    }
    
	/**
	 * @brief Resumes control of player controller, as reset is complete and game is now ready to be played
	 */
    public void Play() {
    	m_updating = true;
    	m_resetComplete = false;
    	RefreshColliderForInPlay();
    }

    /**
	 * @brief Stops control of player controller, and allows recieved collision messages to propogate
	 */
    public void HandleGameOver() {
    	m_updating = false;
    	RefreshColliderForGameOver();
    }

    /**
	 * @brief Sets the reset complete bool flag
	 */
    private void OnResetCompleted() {
    	m_resetComplete = true;
	}

	/**
	 * @brief Unity callback update, controlls the input and sets the position and orientation for the current game frame.
	 */
    void Update()
	{
		// A time scale of zero (pause) freezes steering and speed without changing m_updating.
		if(Time.timeScale > 0.0f && m_updating) {
			
			float frameMovementRate = InputUpdate();
			float cumlativeInput = UpdateCumlativeInput(frameMovementRate);
			float deltaMovement = ApplyMomentum(frameMovementRate, cumlativeInput);
			
			m_speed.Update(Time.deltaTime);
			
			// The speed is updated before the track advances, so this frame moves at the new
			// speed.
			m_trackController.UpdatePlayer(m_speed, deltaMovement);

			float interpolation = m_trackController.CurrentInterpolation;
			// A fixed 0.2 blend each frame smooths turns, so orientation follows the spline
			// lagging and depends on frame rate.
			transform.rotation = Quaternion.Lerp(m_lastOrientation, CurvySplineExtension.OrientationFromControlPoints(m_trackController.CurrentSpline, interpolation), 0.2f);
			transform.rotation = ApplyRoll(transform.rotation, cumlativeInput);
			transform.position = CurvySplineExtension.PositionFromControlPoints(m_trackController.CurrentSpline, interpolation) + transform.right*m_trackController.CurrentPlayerOffset;

			// The rolled rotation is stored, so the blend of the next frame starts from the rolled
			// pose.
			m_lastOrientation = transform.rotation;
		}
	}


    /**
	 * @brief Samples the current input, checking the bumper buttons, movement sticks and dpad buttons to produce a movement rate
	 * @return The resulting movement rate from the current frame's input
	 */
    private float InputUpdate() {
    	InputDevice device = InputManager.ActiveDevice;
		bool goLeft = false;
		bool goRight = false;

		goLeft = device.LeftBumper.IsPressed 	|| 
			 	 device.LeftTrigger.IsPressed 	|| 
			 	 device.LeftStickLeft 			|| 
			 	 device.RightStickLeft 			|| 
			 	 device.DPadLeft;
		// Left wins when both directions are held.
		if(!goLeft) {
			goRight = device.RightBumper.IsPressed 	|| 
			 		  device.RightTrigger.IsPressed	|| 
			 		  device.LeftStickRight 			|| 
			 		  device.RightStickRight 			|| 
			 		  device.DPadRight;
		}
		
		if(goLeft || goRight) {
			return goLeft ? -MOVEMENT_RATE : MOVEMENT_RATE;
		}
		return 0.0f;
    }


    /**
	 * @brief Calculates the earth up world roll, required so that looks correct in game view, as local up will have some local roll applied through the motion blend space used
	 * @param[in] startRotation The rotation to modify by the roll
	 * @param[in] cumlativeInput The averaged movement rate across time
	 * @return The resulting orientation
	 */
    private Quaternion ApplyRoll(Quaternion startRotation, float cumlativeInput) {
		// The result is not clamped; at MOVEMENT_MAX the roll reaches 1.25 degrees.
		float normalisedInput =	cumlativeInput/MOVEMENT_MAX;
		return startRotation * Quaternion.AngleAxis( -normalisedInput * MAX_ROLL_ANGLE, new Vector3(0.0f, 0.0f, 1.0f));
    }

    /**
	 * @brief Averages the current movement rate with the cumlative input gathered
	 * @param[in] frameMovementRate The rate specified for this frame
	 * @param[in] cumlativeInput The averaged movement rate between previous input and the current frame
	 * @return The resulting distance to move the player this frame
	 */
    private float ApplyMomentum(float frameMovementRate, float cumlativeInput) {
        // The input sum over the 0.1 s window is divided by 0.1 to give a rate. For example, a
        // full window of 6 gives 0.6/0.1 = 6, so the step is (6+6)*dt.
        return (frameMovementRate + cumlativeInput/MOVEMENT_SAMPLE_TIME) * Time.deltaTime;
    }

    /**
	 * @brief Takes the current frame input and checks the input stack, updating the current frame input if still the same value, or adding as a new entry if not the same
	 * @param[in] frameInput The current frame input
	 * @return The average movement rate accross time
	 */
    private float UpdateCumlativeInput(float frameInput) {
    	// Exact float comparison works here because the rate is always -6, 0 or 6.
    	if(m_inputBuffer.Count > 0 && m_inputBuffer[0].MovementRate == frameInput) {
    		m_inputBuffer[0].Update();
    	}
    	else {		// add even if no change so balances out if half way through an old input and new becomes an old input .
    		m_inputBuffer.Add(new InputEntry(frameInput));
		}

		float totalTime = 0.0f;
		float averageMovement = 0.0f;
		foreach(InputEntry entry in m_inputBuffer) {
			// Only the newest 0.1 s of input counts; the oldest entry is cut to fit. The result is
			// a distance-like sum, between -0.6 and 0.6.
			if(totalTime + entry.Duration >= MOVEMENT_SAMPLE_TIME) {
				averageMovement += entry.MovementRate * (MOVEMENT_SAMPLE_TIME - totalTime);
				break;
			}

			averageMovement += entry.MovementRate * entry.Duration;
			totalTime += entry.Duration;
		}

		return averageMovement;
    }

	/**
	 * @brief Creates the player collider. NOTE: as game is static no check for proper size etc.
	 */
	private void AddPlayerCollider() {
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.size = IN_PLAY_COLLIDER_SIZE;
		collider.center = COLLIDER_CENTRE;

		Rigidbody rigd = gameObject.AddComponent<Rigidbody>();
    	rigd.isKinematic = true;
    	gameObject.GetComponent<Rigidbody>().useGravity = false;
	}

	/**
	 * @brief Refreshes the collider in the form of a centralised box that only reports being hit if the player clips through it
	 */
	private void RefreshColliderForInPlay() {
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
		boxCollider.size = IN_PLAY_COLLIDER_SIZE;
    	boxCollider.isTrigger = true;
    	boxCollider.enabled = true;
	}

	/**
	 * @brief Refreshes the collider to a wide but short, non trigger box and disables it.
	 */
	private void RefreshColliderForGameOver() {
		BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
    	boxCollider.size = GAME_OVER_COLLIDER_SIZE;
    	boxCollider.isTrigger = false;
    	boxCollider.enabled = false;
    }

    /**
	 * @brief Unity call back for triger collider enters, passes the result to any registered listener
	 * @param[in] other The collider responsible for the message
	 */
    private void OnTriggerEnter(Collider other) {
    	if(OnPlayerCollided != null) {
    		OnPlayerCollided(other);
    	}
	}
}
