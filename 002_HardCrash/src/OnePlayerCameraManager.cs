/*
 * Runs one player's viewport: a child Camera, the CameraController components on this object that
 * the player cycles through, a help text and an item icon. A race manager calls SetBotsAndPlayers,
 * SetTarget and SetRectToCamera. SetTarget subscribes to the target vehicle's events so the help
 * text and item icon react to alt-clicks, car replacement and boosts. Start enables only the first
 * controller, NextCamera steps through the rest in a cycle, and UpdateCamera sets up the camera
 * for whichever controller is active.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MoreMountains.HighroadEngine;
using HardCrash.Boost;

namespace HardCrash
{
    public class OnePlayerCameraManager : MonoBehaviour
    {
        public Camera MyCamera
        {
            get
            {
                return myCamera ?? (myCamera = this.GetComponentInChildren<Camera>());
            }
        }

        protected CameraController[] Cameras
        {
            get
            {
                // Controllers are taken from this object, not from its children, and their array
                // order is the order NextCamera cycles through.
                return this.cameras ?? (this.cameras = this.GetComponents<CameraController>());
            }
        }

        public GameObject Target
        {
            get
            {
                return this.singleTarget;
            }
        }

        public int Position
        {
            get
            {
                return this.position;
            }
        }

        public Text CarHelpText
        {
            get
            {
                // The first Text found among the children serves as the help line.
                return this.carHelpText ?? (this.carHelpText = this.GetComponentInChildren<Text>());
            }
        }

        /// <summary>
        /// The help message is startString, then the button name for the car's id, then endString.
        /// </summary>
        [SerializeField]
        private string startString = "Press ";
        [SerializeField]
        private string endString = " again to return to track";

        /// <summary>
        /// Indexed by the target vehicle's CarId, and an id outside the array gives an empty button
        /// name.
        /// </summary>
        [SerializeField]
        private string[] buttonNames;

        /// <summary>
        /// Optional, because SetItem and RemoveItem do nothing while it is unassigned.
        /// </summary>
        [SerializeField]
        protected Image item;


        protected Camera myCamera;

        protected CameraController[] cameras;

        /// <summary>
        /// Index of the enabled controller in Cameras, or -1 when there are none, which turns
        /// NextCamera into a no-op.
        /// </summary>
        protected int cameraNum;

        protected GameObject singleTarget;

        protected int position;

        protected Text carHelpText;

        public virtual void SetRectToCamera(Rect myRect)
        {
            // GetComponentsInChildren includes MyCamera itself, so the rect applies to it and to
            // every camera below it.
            foreach (Camera camera in this.MyCamera.GetComponentsInChildren<Camera>())
            {
                camera.rect = myRect;
            }

            // The button is wired to NextCamera only when there is more than one controller. Its
            // listeners are cleared first so that repeated calls leave one handler.
            Button button = this.GetComponentInChildren<Button>();
            if (button)
            {
                if (this.Cameras.Length > 1)
                {
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(NextCamera);
                }
                else
                {
                    button.gameObject.SetActive(false);
                }
            }
        }

        public virtual void SetBotsAndPlayers(Transform[] players,  Transform[] bots)
        {
            foreach (var c in Cameras)
            {
                c.BotPlayers = bots;
                c.HumanPlayers = players;
            }
        }

        public virtual void SetTarget(GameObject obj, int position)
        {
            this.singleTarget = obj;
            // Target and position are stored even when obj is null, and in that case no events are
            // subscribed.
            this.position = position;

            if (obj == null)
            {
                return;
            }

            VehicleController carScript = this.Target.GetComponent<VehicleController>();
            if (carScript == null)
            {
                return;
            }

            // An alt-click shows the help for the event's float value in seconds. Car replacement
            // stops every coroutine on this component and hides the text at once.
            carScript.OnAltClick.AddListener(x => StartCoroutine(CarTextHelpHandle(x)));
            carScript.OnCarReplaced.AddListener(() =>
            {
                StopAllCoroutines();
                SetCarTextHelpEnable(false);
            });

            // The item icon shows the sprite of the boost just picked up and hides when a boost is
            // used.
            carScript.OnBoostUse.AddListener(x => RemoveItem());
            carScript.OnBoostGet.AddListener((x) => SetItem(x.BoostSprite));
        }

        protected virtual void Start()
        {
            // Every controller is disabled first so that only the one chosen next is active.
            foreach (CameraController controller in this.Cameras)
            {
                controller.enabled = false;
            }

            if (this.Cameras.Length > 0)
            {
                (this.Cameras[this.cameraNum = 0]).enabled = true;
                UpdateCamera();
            }
            else
            {
                this.cameraNum = -1;
            }

            SetCarTextHelpEnable(false);

            RemoveItem();
        }

        public virtual void NextCamera()
        {
            if (this.cameraNum < 0)
            {
                return;
            }
            this.Cameras[this.cameraNum].enabled = false;
            (this.Cameras[this.cameraNum = (this.cameraNum + 1) % this.Cameras.Length]).enabled = true;
            this.UpdateCamera();
        }

        protected virtual void UpdateCamera()
        {
            if (this.MyCamera)
            {
                // Rotation and scale are reset on each switch so a previous controller's changes
                // don't carry over.
                this.myCamera.transform.localRotation = Quaternion.identity;
                this.myCamera.transform.localScale = Vector3.one;
                // FollowCameraSplit gets an orthographic camera pulled back 100 units locally with
                // a -100 near plane, and the method returns early.
                if (this.Cameras[this.cameraNum] is FollowCameraSplit)
                {
                    this.myCamera.orthographic = true;
                    this.myCamera.nearClipPlane = -100.0f;
                    this.myCamera.farClipPlane = 300.0f;
                    this.myCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
                    return;
                }

                // Every other controller uses a perspective camera with 0.01–1000 clipping, and
                // FollowCamera3DSplit then places the camera itself.
                this.myCamera.orthographic = false;
                this.myCamera.farClipPlane = 1000.0f;
                this.myCamera.nearClipPlane = 0.01f;
                if (this.Cameras[this.cameraNum] is FollowCamera3DSplit)
                {
                    ((FollowCamera3DSplit)this.Cameras[this.cameraNum]).SetCameraPosition();
                    return;
                }
            }
        }

        protected virtual void SetCarTextHelpEnable(bool enable)
        {
            CarHelpText.enabled = enable;
        }
        protected virtual void SetCarTextHelp(string text)
        {
            CarHelpText.text = text;
        }
        /// <summary>
        /// Shows the help, waits time seconds of scaled game time, then hides it.
        /// </summary>
        protected virtual IEnumerator CarTextHelpHandle(float time)
        {
            SetCarTextHelpEnable(true);

            var id = Target.GetComponent<VehicleController>().CarId;
            string buttonName;
            if (id < 0 || id >= buttonNames.Length)
            {
                buttonName = string.Empty;
            }
            else
            {
                buttonName = buttonNames[id];
            }
            SetCarTextHelp(startString + buttonName + endString);

            yield return new WaitForSeconds(time);

            SetCarTextHelpEnable(false);

            yield break;
        }

        protected virtual void SetItem(Sprite itemSprite)
        {
            if (item)
            {
                item.enabled = true;
                item.sprite = itemSprite;
            }
        }
        protected virtual void RemoveItem()
        {
            if (item)
            {
                item.enabled = false;
            }
        }
    }
}
