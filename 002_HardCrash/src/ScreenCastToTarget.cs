/*
 * Fades objects that stand between the camera and its target. On each physics step it raycasts
 * from the camera to the OnePlayerCameraManager target. ObjectTransparent components that are
 * newly hit become transparent, and those no longer hit are made opaque again. Two lists are
 * swapped every step, so the previous set is compared with the current hits without allocating new
 * lists.
 */
namespace HardCrash
{
    using System.Collections.Generic;
    using System.Linq;
    using HardCrash.Effects;
    using MoreMountains.HighroadEngine;
    using UnityEngine;

    [RequireComponent(typeof(OnePlayerCameraManager))]
    public class ScreenCastToTarget : MonoBehaviour
    {
        protected OnePlayerCameraManager cameraManager;

        protected List<ObjectTransparent> lastObjects;
        protected List<ObjectTransparent> nowObjects;

        protected virtual void Start()
        {
            lastObjects = new List<ObjectTransparent>();
            nowObjects = new List<ObjectTransparent>();

            cameraManager = GetComponent<OnePlayerCameraManager>();
        }

        protected virtual void FixedUpdate()
        {
            // While there is no target nothing is updated, and objects keep whatever state they
            // were last given.
            if (cameraManager.Target != null)
            {
                var targetPos = cameraManager.Target.transform.position;
                var cameraPos = cameraManager.MyCamera.transform.position;


                var ray = new Ray(cameraPos, targetPos - cameraPos);
                // The ray length is the camera-to-target distance, so anything behind the car is
                // ignored. Hits without an ObjectTransparent are dropped.
                var objects = Physics.RaycastAll(ray, Vector3.Distance(cameraPos, targetPos)).
                    Select(x => x.transform.GetComponent<ObjectTransparent>()).
                    Where(x => x != null).
                    ToArray();

                nowObjects.Clear();
                // Objects still hit stay transparent without another SetTransparency call; only
                // objects that left the line of sight get SetOpaque, once.
                foreach (var item in lastObjects)
                {
                    if (objects.Contains(item))
                    {
                        nowObjects.Add(item);
                    }
                    else
                    {
                        item.SetOpaque();
                    }
                }

                foreach (var item in objects)
                {
                    if (!nowObjects.Contains(item))
                    {
                        item.SetTransparency();
                        nowObjects.Add(item);
                    }
                }

                // After the swap, lastObjects holds this step's set, and the other list is cleared
                // at the start of the next step.
                var tmp = lastObjects;
                lastObjects = nowObjects;
                nowObjects = tmp;
            }
        }
    }
}
