/*
 * Repeatedly spawns copies of a prefab at random offsets around the object and destroys each copy
 * after a fixed delay.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public partial class PrefabLooping : MonoBehaviour
{
    public GameObject FXLoop;
    public float intervalMin, intervalMax, positionFactor, killtime;

    /// <summary>
    /// The interval is drawn once here, so every burst repeats at that same rate, and the first
    /// burst fires immediately.
    /// </summary>
    public virtual void Start() => InvokeRepeating("Burst", 0, Random.Range(intervalMin, intervalMax));
    
    public virtual void Burst()
    {
        if (!gameObject.activeSelf) return;

        var pos = transform.position;
        pos.x = pos.x + Random.Range(-positionFactor, positionFactor);
        pos.y = pos.y + Random.Range(-positionFactor, positionFactor);
        pos.z = pos.z + Random.Range(-positionFactor, positionFactor);
        
        var myPart = Instantiate(FXLoop, pos, transform.rotation);
        
        Destroy(myPart, killtime);
    }
}
