/*
 * Spins the object at fixed per-axis rates in degrees per second, starting from the identity local
 * rotation.
 */
using System;
using UnityEngine;

[Serializable]
public partial class ObjectSpin : MonoBehaviour
{
    public float DegreesX, DegreesY, DegreesZ;

    public virtual void Start() => transform.localRotation = Quaternion.identity;
    
    public virtual void Update() => transform.Rotate(DegreesX * Time.deltaTime, DegreesY * Time.deltaTime, DegreesZ * Time.deltaTime);
}
