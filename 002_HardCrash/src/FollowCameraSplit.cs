/*
 * Orthographic follow camera for a single player's view. It resolves its target from the sibling
 * OnePlayerCameraManager, falling back to the first human player. LateUpdate calls
 * EvaluatePosition, which moves toward a point ahead of the car, and then EvaluateSize, which
 * zooms with speed. Both steps take their damping time from CorrectDampTime, which subclasses can
 * override.
 */
namespace HardCrash
{
    using System.Linq;
    using MoreMountains.HighroadEngine;
    using UnityEngine;
    using HardCrash.Effects;

    [RequireComponent(typeof(OnePlayerCameraManager))]
    public class FollowCameraSplit : CameraController
    {
        [Header("Camera Controls")]
        [SerializeField]
        private float singleDampTime = 0.5f;
        [SerializeField]
        private float cameraMinimalSize = 15f;
        [SerializeField]
        private float cameraMaximalSingleSize = 18f;
        [SerializeField]
        private float offsetSingleCar = 1f;
        [SerializeField]
        private float zoomSingleCar = 2f;

        protected GameObject singleTarget;

        protected float zoomDampSpeed;
        protected Vector3 moveVelocityReference;
        protected Vector3 cameraTargetPosition;

        public override bool IsSinglePlayerCamera { get { return true; } }

        protected virtual float CorrectDampTime() { return singleDampTime; }

        protected virtual void LateUpdate()
        {
            if (singleTarget == null)
            {
                if ((singleTarget = GetComponent<OnePlayerCameraManager>().Target) == null)
                {
                    // HumanPlayers[0] is tested with Unity's bool conversion, so a destroyed
                    // controller counts as missing and the frame is skipped.
                    if (HumanPlayers == null || 
                        HumanPlayers.Length <= 0 || 
                        (singleTarget = HumanPlayers[0] ? HumanPlayers[0].gameObject : null) == null)
                    {
                        return;
                    }
                }
            }

            EvaluatePosition();
            EvaluateSize();
        }

        protected virtual void EvaluatePosition()
        {
            EvaluateAveragePosition();
            transform.position = Vector3.SmoothDamp(transform.position, cameraTargetPosition, ref moveVelocityReference, CorrectDampTime());
        }

        protected virtual void EvaluateAveragePosition()
        {
            Vector3 playerPosition = singleTarget.transform.position;
            // The look-ahead is (rigidbody velocity + forward * Speed) * offsetSingleCar. For
            // example, velocity (0,0,10), Speed 10, forward +Z and factor 1 put the goal 20 units
            // ahead. The target needs both a Rigidbody and a BaseController.
            Vector3 directionalOffset = (singleTarget.GetComponent<Rigidbody>().velocity + singleTarget.transform.forward * singleTarget.GetComponent<BaseController>().Speed) * offsetSingleCar;
            playerPosition += directionalOffset;

            cameraTargetPosition = playerPosition;
        }

        protected virtual void EvaluateSize()
        {
            var target = singleTarget.GetComponent<BaseController>();
            // Speed * zoomSingleCar is clamped to [cameraMinimalSize, cameraMaximalSingleSize].
            // With the defaults, Speed 8 gives 16, Speed 5 gives 15 and Speed 12 gives 18.
            float zoom = Mathf.Max(cameraMinimalSize, target.Speed * zoomSingleCar);
            zoom = Mathf.Min(cameraMaximalSingleSize, zoom);

            // zoomDampSpeed carries the SmoothDamp rate of change from one frame to the next.
            _camera.orthographicSize = Mathf.SmoothDamp(_camera.orthographicSize, zoom, ref zoomDampSpeed, CorrectDampTime());
        }
    }
}
