/*
 * Third-person chase camera for a single player's view. Each LateUpdate it smooth-damps the camera
 * to a point behind and above the target. It then aims the camera just above the car, shifted
 * sideways by the current steering. The target and its BaseController are cached; they come from
 * the sibling OnePlayerCameraManager, or from the first human player if that fails.
 * SetCameraPosition runs the same math without any easing, so the camera snaps into place.
 */
namespace HardCrash
{
    using MoreMountains.HighroadEngine;
    using UnityEngine;

    public class FollowCamera3DSplit : CameraController
    {
        [Header("Camera Controls")]
        [SerializeField]
        private float distance = 6f;
        [SerializeField]
        private float height = 6f;
        [SerializeField]
        private float dampingPosition = 0.35f;
        [SerializeField]
        private float dampingSteering = 0.35f;
        [SerializeField]
        private float steeringOffset = 1f;
        [SerializeField]
        private float targetLookUpOffset = 2f;

        protected GameObject target;
        protected BaseController baseController;

        protected Vector3 currentLateralOffset = Vector3.zero;

        protected Vector3 moveVelocityReference;
        protected Vector3 targetPosition;
        protected Vector3 targetLateralTranslation;

        public override bool IsSinglePlayerCamera { get { return true; } }

        public virtual void Start()
        {
            currentLateralOffset = Vector3.zero;
        }

        protected virtual void LateUpdate()
        {
            // The cache is refreshed only when it is empty, and the assignments inside the
            // conditions fill target and baseController. If the manager has no target, or its
            // target lacks a BaseController, HumanPlayers[0] is tried next. If that also fails,
            // the frame is skipped.
            if (target == null || baseController == null)
            {
                if ((target = GetComponent<OnePlayerCameraManager>().Target) == null ||
                    (baseController = target.GetComponent<BaseController>()) == null)
                {
                    if (HumanPlayers == null || 
                        HumanPlayers.Length <= 0 || 
                        (target = HumanPlayers[0].gameObject) == null || 
                        (baseController = target.GetComponent<BaseController>()) == null)
                    {
                        return;
                    }
                }
            }

            // With distance 6 and height 6, a car at the origin facing +Z with up +Y gives a
            // camera goal of (0, 6, -6).
            targetPosition = target.transform.position - (target.transform.forward * distance) + (target.transform.up * height);
            // SmoothDamp reaches the goal in about dampingPosition seconds and keeps its running
            // velocity in moveVelocityReference between frames.
            _camera.transform.position = Vector3.SmoothDamp(_camera.transform.position, targetPosition, ref moveVelocityReference, dampingPosition);
            // The look point shifts along the car's right axis in proportion to steering. For
            // example, CurrentSteeringAmount 0.5 with steeringOffset 1 gives a 0.5 unit shift.
            targetLateralTranslation = target.transform.right * (baseController.CurrentSteeringAmount * steeringOffset);
            // The Lerp factor is Time.deltaTime * dampingSteering. At 60 fps and 0.35, the offset
            // closes about 0.6% of the remaining gap each frame; a larger dampingSteering makes it
            // follow faster.
            currentLateralOffset = Vector3.Lerp(currentLateralOffset, targetLateralTranslation, Time.deltaTime * dampingSteering);
            _camera.transform.LookAt(currentLateralOffset + target.transform.position + (target.transform.up * targetLookUpOffset));
        }

        /// <summary>
        /// Resolves the target the same way as LateUpdate, but assigns position and lateral offset
        /// directly, so the camera has no catch-up lag. moveVelocityReference is left untouched, so
        /// the next SmoothDamp starts with whatever velocity it last held.
        /// </summary>
        public virtual void SetCameraPosition()
        {
            if (target == null || baseController == null)
            {
                if ((target = GetComponent<OnePlayerCameraManager>().Target) == null ||
                    (baseController = target.GetComponent<BaseController>()) == null)
                {
                    if (HumanPlayers == null ||
                        HumanPlayers.Length <= 0 ||
                        (target = HumanPlayers[0].gameObject) == null ||
                        (baseController = target.GetComponent<BaseController>()) == null)
                    {
                        return;
                    }
                }
            }


            targetPosition = target.transform.position - (target.transform.forward * distance) + (target.transform.up * height);
            _camera.transform.position = targetPosition;
            targetLateralTranslation = target.transform.right * (baseController.CurrentSteeringAmount * steeringOffset);
            currentLateralOffset = targetLateralTranslation;
            _camera.transform.LookAt(currentLateralOffset + target.transform.position + (target.transform.up * targetLookUpOffset));
        }
    }
}
