/*
 * Steers an AI vehicle toward a looping list of waypoints and respawns it when it stays stuck.
 * LateUpdate advances the target waypoint and turns the angle to it into throttle and steering.
 * Update counts how long the car has been nearly still. OnTriggerEnter records the waypoint index
 * at each checkpoint so that SetPositionToLastCheckPoint can resume from it.
 */
using MoreMountains.HighroadEngine;
using UnityEngine;

namespace HardCrash {

public class VehicleAIHC : VehicleAI {
	[Range(0.01f, 1f)]
	[SerializeField]
	protected float smoothSteering = 0.5f;
	/// <summary>
	/// Seconds the car may stay below the speed threshold before it is reset; tempWaitTime
	/// accumulates toward this value.
	/// </summary>
	protected float waitTime = 5f;
	protected float tempWaitTime;
	protected int lastCheckpoint;
	protected Rigidbody rigidbody;
	protected VehicleController modernController;

	public override void Start() {
		base.Start();
		rigidbody = GetComponent<Rigidbody>();
		tempWaitTime = 0f;
		modernController = _controller as VehicleController;
		lastCheckpoint = _currentWaypoint;
	}

	protected virtual void Update() {
		if (!_controller.IsPlaying || !Active) {
			return;
		}

		// A sqrMagnitude under 10 means a speed under about 3.16 units per second; any faster
		// frame clears the timer.
		if (rigidbody.velocity.sqrMagnitude < 10f) {
			tempWaitTime += Time.deltaTime;
			if (tempWaitTime >= waitTime) {
				SetPositionToLastCheckPoint();
				tempWaitTime = 0f;
			}
		} else {
			tempWaitTime = 0f;
		}
	}
	/// <summary>
	/// Called by Unity at the end of each frame update
	/// </summary>
	public override void LateUpdate() {
		if (!_controller.IsPlaying || !Active) {
			return;
		}

		if (OverrideSteringSpeed) {
			_controller.SteeringSpeed = SteeringSpeed;
		}		

		float minDistance = PlaneDistanceToWaypoints();				
		if (minDistance < MinimalDistanceToNextWaypoint) {
			_currentWaypoint++;
			if (_currentWaypoint == _AIWaypoints.Count) {
				_currentWaypoint = 0;
			}
			_targetWaypoint = _AIWaypoints[_currentWaypoint];
		}				

		Vector3 targetDirection = _targetWaypoint - transform.position;
		targetDirection.y = 0f;
		Vector3 forwardDir = transform.forward;
		forwardDir.y = 0f;
		float angle = Vector3.Angle(forwardDir, targetDirection);
		Vector3 cross = Vector3.Cross(forwardDir, targetDirection);

		// Nudges steering by smoothSteering toward the side the target lies on, given by the sign
		// of cross.y, and clamps it to [-1, 1]: with _direction 0.8 and smoothSteering 0.5 the
		// result is 1.
		float tempDirection = Mathf.Clamp(_direction + (cross.y >= 0 ? smoothSteering : -smoothSteering), -1f, 1f);
		// When the target is behind the car, it reverses at full throttle while its speed is above
		// 0.5 and otherwise creeps forward.
		if (angle > 90f) {
			_direction = tempDirection;
			if (_controller.Speed > 0.5f) {
				_acceleration = -FullThrottle;
			} else {
				_acceleration = SmallThrottle;
			}
		} else if (angle > 15f) {
			_direction = tempDirection;
			_acceleration = SmallThrottle;
		} else {
			// When the target is nearly straight ahead, steering steps toward zero by
			// smoothSteering each frame and is set to 0 once its magnitude is under 0.1.
			_direction = Mathf.Abs(_direction) < 0.1f ? 0 : _direction + (_direction > 0f ? -smoothSteering : smoothSteering);
			_acceleration = FullThrottle;
		}
                	
		_controller.VerticalPosition(_acceleration);
		_controller.HorizontalPosition(_direction);
	}

	public virtual void SetPositionToLastCheckPoint() {
		// Relies on Unity's object-to-bool check. Without a VehicleController, the car is moved to
		// the waypoint before the current one, wrapping from index 0 to the last.
		if (modernController) {
			modernController.SetCarToCheckpoint();
			_currentWaypoint = lastCheckpoint;
			_targetWaypoint = _AIWaypoints[_currentWaypoint];
		} else {
			transform.position = _AIWaypoints[_currentWaypoint == 0 ? _AIWaypoints.Count - 1 : _currentWaypoint - 1];
		}
	}

	public virtual void OnTriggerEnter(Collider other) {
		if (other.tag == "Checkpoint") {
			// Stores the waypoint index being targeted when a checkpoint trigger is entered.
			lastCheckpoint = _currentWaypoint;
		}
	}
}
}
