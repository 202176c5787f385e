/*
 * When this body hits an object tagged Player, pushes it with an impulse equal to this body's
 * momentum times COLLISION_CARS_FACTOR, split evenly across the contact points.
 */
using UnityEngine;

namespace HardCrash {

public class VehicleCollision : MonoBehaviour {
	protected Rigidbody rigidbody;

	public virtual void Awake() {
		rigidbody = GetComponent<Rigidbody>();
	}

	public virtual void OnCollisionEnter(Collision collision) {
		//пров на игрок
		if (collision.transform.tag == "Player") {
			foreach (ContactPoint contact in collision.contacts) {
				collision.rigidbody.AddForceAtPosition(rigidbody.velocity * rigidbody.mass * VehicleController.COLLISION_CARS_FACTOR / collision.contacts.Length, contact.point, ForceMode.Impulse);
			}
		}
	}
}
}
