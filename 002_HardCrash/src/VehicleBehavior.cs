/*
 * Drives the car's visual and audio feedback each frame: body roll, wheel turning, engine sound
 * from speed and steering, smoke and rocks only while grounded, and rear-wheel skid marks. Crash
 * sounds play on hits with anything off the Ground layer above a small speed, then a coroutine
 * holds off further crash sounds for half a second. The skid-mark prefab loaded in Start is used
 * to replace the trail objects whenever a trail ends.
 */
using UnityEngine;
using MoreMountains.HighroadEngine;
using System.Collections;

namespace HardCrash {

public class VehicleBehavior : CarBehaviour {
	protected const float THRESHOLD_CONTACT_SPEED = 0.2f;
	[SerializeField]
	protected float skidHeight = 0.1f;

	protected GameObject skidMarkPrefab;
	protected bool contactSoundPlay;

	protected override void Start() {
		skidMarkPrefab = Resources.Load<GameObject>("Particles/Skidmarks");
		
		base.Start();
		contactSoundPlay = true;
		_skidmarksLeft.transform.parent = BackLeftWheel.transform;
		_skidmarksRight.transform.parent = BackRightWheel.transform;
	}
	
	protected override void ManageSounds() {
		if (_engineSound == null) {
			return;
		}
		// Steering lowers volume and raises pitch. For example, NormalizedSpeed 0.5 and full
		// steering give (0.1 + 0.5 - 0.5) = 0.1 times SfxVolume.
		_engineSound.volume = (0.1f + Mathf.Abs(_carController.NormalizedSpeed) - Mathf.Abs(_carController.CurrentSteeringAmount / 2f)) * _soundManager.SfxVolume;
		_engineSound.pitch = _engineSoundPitch * (Mathf.Abs(_carController.NormalizedSpeed * 3f) + Mathf.Abs(_carController.CurrentSteeringAmount * 2f));
	}

	public void Reset() {
	}

	protected override void OnCollisionEnter(Collision other) {
		if (_carController == null || !contactSoundPlay) {
			return;
		}
		// Ground contacts are excluded, so driving along the road never triggers the crash sound.
		if ((CrashSound != null) && (_carController.Speed > THRESHOLD_CONTACT_SPEED) && (other.gameObject.layer != LayerMask.NameToLayer("Ground")) && (_soundManager != null)) {
			_soundManager.PlaySound(CrashSound, transform.position, true);
			StartCoroutine(WaitCollisionSound());
		}
	}

	IEnumerator WaitCollisionSound(float time = 0.5f) {
		// While this flag is false, OnCollisionEnter returns early, so overlapping hits within the
		// wait produce one sound.
		contactSoundPlay = false;
		yield return new WaitForSeconds(time);
		contactSoundPlay = true;
	}

	protected override void Update() {
		CarBodyRoll();
		TurnWheels();
		ManageSounds();
		if (_carController.IsGrounded) {
			SmokeControl();
			EmitRocks();
		}
		SkidMarks();
	}

	protected override void SkidMarks() {
		// Skid points sit half a unit behind each rear wheel and are lowered by skidHeight toward
		// the road.
		Vector3 leftWheel = BackLeftWheel.transform.position - BackLeftWheel.transform.forward * 0.5f;
		leftWheel.y -= skidHeight;
		Vector3 rightWheel = BackRightWheel.transform.position - BackRightWheel.transform.forward * 0.5f;
		rightWheel.y -= skidHeight;
		if (_carController.IsGrounded && Mathf.Abs(_carController.CurrentSteeringAmount) > StartsLeavingSkidmarksAt) {
			_skidmarksLeft.transform.position = leftWheel;
			_skidmarksRight.transform.position = rightWheel;
			if (!_skidmarksLeft.activeSelf) {
				_skidmarksLeft.SetActive(true);
				_skidmarksRight.SetActive(true);
			}
		} else {
			// When a trail ends, the old objects are detached so their marks stay on the road and
			// are destroyed after 10 seconds. Fresh inactive copies are created under the wheels
			// for the next skid.
			if (_skidmarksLeft.activeSelf) {
				Destroy(_skidmarksLeft, 10f);
				Destroy(_skidmarksRight, 10f);
				_skidmarksLeft.transform.parent = null;
				_skidmarksRight.transform.parent = null;
				_skidmarksLeft = Instantiate(skidMarkPrefab,
					BackLeftWheel.transform.position, BackLeftWheel.transform.rotation, BackLeftWheel.transform);
				_skidmarksRight = Instantiate(skidMarkPrefab,
					BackRightWheel.transform.position, BackRightWheel.transform.rotation,
					BackRightWheel.transform);
				_skidmarksLeft.SetActive(false);
				_skidmarksRight.SetActive(false);
			}
		}
	}
}
}
