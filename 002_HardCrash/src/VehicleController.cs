/*
 * Moves a physics car from gas and steering amounts written by the nested VehicleInput, which
 * EnableControls registers with InputManager. FixedUpdate accelerates on positive gas. On negative
 * gas it brakes while still moving forward faster than 1, otherwise it reverses at reduced
 * strength. A first snap release opens a two-second window, and a second release within it puts
 * the car back on the previous checkpoint. Boosts are either run on pickup or held until a boost
 * release spawns and uses them.
 */
using MoreMountains.HighroadEngine;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using HardCrash.Boost;

namespace HardCrash {

public class VehicleController : CarController {
	/// <summary>
	/// Public because VehicleCollision also reads it to scale car-to-car impulses.
	/// </summary>
	public const float COLLISION_CARS_FACTOR = 0.3f;
	protected const float SMALL_BRAKE_VALUE = 1f;

	[SerializeField]
	[Range(0.1f, 1f)]
	protected float reverseSpeedScale = 0.8f;
	protected bool altClick;
	protected IBoost boostItem;
	protected Coroutine carHelpHandle;
	protected IBoostsSpawnOnUse boostSpawner;

	/// <summary>
	/// UnityEvent&lt;T&gt; is abstract, so the empty nested subclasses at the end supply concrete
	/// instances.
	/// </summary>
	protected UnityEvent<float> onAltClick = new UnityEventFloat();
	protected UnityEvent onCarReplaced = new UnityEvent();
	protected UnityEvent<IBoost> onBoostUse = new UnityEventIBoost();
	protected UnityEvent<IBoost> onBoostGet = new UnityEventIBoost();

	public UnityEvent<float> OnAltClick { get { return onAltClick; } }
	public UnityEvent OnCarReplaced { get { return onCarReplaced; } }
	public UnityEvent<IBoost> OnBoostUse { get { return onBoostUse; } }
	public UnityEvent<IBoost> OnBoostGet { get { return onBoostGet; } }

	public int CarId { get; private set; }
	/// <summary>
	/// Horizontal speed only: a velocity of (3, 5, 4) gives 5, since the vertical part is dropped.
	/// </summary>
	public override float Speed {
		get {
			Vector3 tempVector = _rigidbody.velocity;
			tempVector.y = 0f;
			return tempVector.magnitude;
		}
	}
	
	protected override void Awake() {
		base.Awake();
		// May be null; UsePlayerBoost then does nothing.
		boostSpawner = GetComponent<IBoostsSpawnOnUse>();
	}

	public virtual void Reset() {
	}

	protected virtual IEnumerator WaitAltClick(float time = 2f) {
		altClick = true;
		OnAltClick.Invoke(time);
		yield return new WaitForSeconds(time);
		altClick = false;
	}

	protected override void Update() {
		// Only caches velocity; all forces and rotation are applied in FixedUpdate.
		_currentVelocity = _rigidbody.velocity;
	}

	protected override void FixedUpdate() {
		UpdateGroundSituation();
		if (CurrentGasPedalAmount > 0f) {
			CurrentGear = Gears.forward;
			Accelerate();
		}
		if (CurrentSteeringAmount != 0f) {
			Steer();
		}
		if (CurrentGasPedalAmount < 0f) {
			if (this.Speed > 1f && this.CurrentGear == Gears.forward) {
				Brake();
			} else {
				CurrentGear = Gears.reverse;
				// At the default scale, a pedal of -1 becomes -0.8 before Accelerate runs.
				CurrentGasPedalAmount *= reverseSpeedScale;
				Accelerate();
			}
		}
	}

	protected override void Steer() {
		// With a fixedDeltaTime of 0.02 and a SteeringSpeed of 100, full steering gives 2 degrees
		// per step before scaling by speed.
		float steering = CurrentSteeringAmount * Time.fixedDeltaTime * SteeringSpeed;

		if (CurrentGear == Gears.reverse) {
			steering = -steering;
		}

		Quaternion tempRot = transform.rotation;
		// Scaling by NormalizedSpeed means a stopped car does not turn in place.
		tempRot *= Quaternion.Euler(steering * NormalizedSpeed * Vector3.up);
		_rigidbody.MoveRotation(tempRot);
	}

	public override void EnableControls(int controllerId) {
		IsPlaying = true;
		CurrentSteeringAmount = 0f;
		CurrentGasPedalAmount = 0f;
		// An id of -1 enables the car without binding input or changing CarId.
		if (controllerId != -1) {
			InputManager.Instance.SetPlayer(controllerId, new VehicleInput(this));
			CarId = controllerId;
		}
	}

	public virtual void SetCarToCheckpoint() {
		if (CurrentLap == 0 && _currentWaypoint == 0) {
			_rigidbody.MovePosition(_checkpoints[0].position);
			_rigidbody.MoveRotation(_checkpoints[0].rotation);
		} else {
			// Wraps to the last checkpoint: waypoint 0 with 5 checkpoints gives 4.
			int previousCheckpoint = (_currentWaypoint + _checkpoints.Length - 1) % _checkpoints.Length;
			_rigidbody.MovePosition(_checkpoints[previousCheckpoint].position);
			_rigidbody.MoveRotation(_checkpoints[previousCheckpoint].rotation);
		}
		// A pending snap window is cancelled, so the next snap release starts a new window.
		if (carHelpHandle != null) {
			altClick = false;
			StopCoroutine(carHelpHandle);
			onCarReplaced.Invoke();
		}
	}

	public virtual void OnTriggerBonus(IBoost boost) {
		switch (boost.Type) {
		case BoostType.Instant:
			StartCoroutine(boost.UseBoost(this.gameObject));
			break;
		case BoostType.Usable:
			// A new Usable pickup replaces any boost already held.
			boostItem = boost;
			OnBoostGet.Invoke(boostItem);
			break;
		default:
			Logger.LogError("No implement boost variant");
			break;
		}
	}

	public virtual void UsePlayerBoost() {
		if ((boostItem == null) || (boostSpawner == null)) {
			return;
		}

		switch (boostItem.Variant) {
		case BoostVariant.Bomb:
			// Bombs drop 6 units behind and 1 above the car; rockets start 6 units ahead, facing
			// the car's direction.
			boostSpawner.SpawnUseBomb(transform.position + Vector3.up - transform.forward * 6);
			break;
		case BoostVariant.Rocket:
			boostSpawner.SpawnUseRocket(transform.position + Vector3.up + transform.forward * 6, transform.rotation);
			break;
		default:
			Logger.LogError("No method for boost");
			break;
		}
		StartCoroutine(boostItem.UseBoost(this.gameObject));
		OnBoostUse.Invoke(boostItem);
		// Cleared so each held boost is used once.
		boostItem = null;
	}

	protected class VehicleInput : IActorInputHC {
		protected readonly VehicleController controller;

		public VehicleInput(VehicleController controller) {
			this.controller = controller;
		}

		/// <summary>
		/// Pressed and held both keep the gas at full until release.
		/// </summary>
		public virtual void MainActionPressed() {
			controller.CurrentGasPedalAmount = 1f;
		}

		public virtual void MainActionDown() {
			controller.CurrentGasPedalAmount = 1f;
		}

		public virtual void MainActionReleased() {
			controller.CurrentGasPedalAmount = 0f;
		}

		public void AltActionPressed() {
			controller.CurrentGasPedalAmount = -1f;
		}

		public void AltActionDown() {
			controller.CurrentGasPedalAmount = -1f;
		}

		public void AltActionReleased() {
			controller.CurrentGasPedalAmount = 0f;
		}

		public virtual void LeftPressed() {
			controller.CurrentSteeringAmount = -1f;
		}

		public virtual void RightPressed() {
			controller.CurrentSteeringAmount = 1f;
		}

		public virtual void UpPressed() {
			controller.CurrentGasPedalAmount = 1f;
		}

		public virtual void DownPressed() {
			controller.CurrentGasPedalAmount = -1f;
		}

		public virtual void MobileJoystickPosition(Vector2 value) {
			// Only the joystick's x axis steers; gas stays under button control.
			controller.CurrentSteeringAmount = value.x;
		}

		public virtual void HorizontalPosition(float value) {
			controller.CurrentSteeringAmount = value;
		}

		public virtual void VerticalPosition(float value) {
			controller.CurrentGasPedalAmount = value;
		}

		public void LeftReleased() {
			controller.CurrentSteeringAmount = 0f;
		}

		public void RightReleased() {
			controller.CurrentSteeringAmount = 0f;
		}

		public void UpReleased() {
			controller.CurrentGasPedalAmount = 0f;
		}

		public void DownReleased() {
			controller.CurrentGasPedalAmount = 0f;
		}

		public void BoostActionPressed() {
		}

		public void BoostActionDown() {
		}

		public void BoostActionReleased() {
			controller.UsePlayerBoost();
		}

		public void SnapActionPressed() {
		}

		public void SnapActionDown() {
		}

		public void SnapActionReleased() {
			// A second release within the window snaps the car back to the checkpoint; otherwise
			// the window opens and its handle is stored so SetCarToCheckpoint can stop it.
			if (controller.altClick) {
				controller.SetCarToCheckpoint();
			} else {
				controller.carHelpHandle = controller.StartCoroutine(controller.WaitAltClick());
			}
		}
	}
	
	private class UnityEventFloat : UnityEvent<float> {
	}

	private class UnityEventIBoost : UnityEvent<IBoost> {
	}
}
}
