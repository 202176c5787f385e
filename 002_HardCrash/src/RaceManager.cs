/*
 * Extends the engine race manager with split-screen camera assignment, test-mode lobby filling,
 * analytics reports through Beholder, and a two-step Escape to leave a race. In local mode,
 * InitPlayers spawns each lobby player's vehicle and passes the human and bot transforms to
 * UpdateCamera. UpdateCamera gives each human a FollowCameraSplit with an OnePlayerCameraManager,
 * falls back to lastFrontCameraController following a random bot when no human got one, and lays
 * out the viewports with SetCamerasSplitScreen. In network mode, Start creates localPlayers and
 * AddPlayerVehicle feeds it. Update ranks players, reports the finish once and handles Escape.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using MoreMountains.HighroadEngine;
using MoreMountains.Tools;
using System.Linq;
using System.Collections.Generic;

namespace HardCrash
{
    public class RaceManager : MoreMountains.HighroadEngine.RaceManager
    {
        /// <summary>
        /// localPlayers is only created in Start in network mode, so this must come after that.
        /// Each call rebuilds all cameras from humans only, with no bot list.
        /// </summary>
        public virtual void AddPlayerVehicle(BaseController newPlayer)
        {
            localPlayers.Add(newPlayer.transform);
            UpdateCamera(localPlayers);
        }

        protected override void InitTestMode()
        {
            // Fills the lobby so the human, if any, takes position 0 and bots follow. For example,
            // with a human and 2 bots: player1 at 0, bot2 at 1, bot3 at 2. VehicleSelectedIndex -1
            // makes InitPlayers load the prefab from Resources under "cars/" plus the enum name.
            _testMode = true;

            int position = 0;

            if (HumanPlayer)
            {
                LocalLobbyManager.Instance.AddPlayer(new LocalLobbyPlayer
                {
                    Position = position,
                    Name = "player" + (position + 1),
                    VehicleName = testHardCrashVehicle.ToString(),
                    VehicleSelectedIndex = -1,
                    IsBot = false
                });
                position++;
            }

            for (int i = 0; i < BotPlayers; i++)
            {
                LocalLobbyManager.Instance.AddPlayer(new LocalLobbyPlayer
                {
                    Position = position,
                    Name = "bot" + (position + 1),
                    VehicleName = testHardCrashVehicle.ToString(),
                    VehicleSelectedIndex = -1,
                    IsBot = true
                });
                position++;
            }
        }

        /// <summary>
        /// Used only when no human gets a split camera.
        /// </summary>
        [SerializeField]
        [Header("HardCrash variables")]
        protected OnePlayerCameraManager lastFrontCameraController;

        [SerializeField]
        protected TestCarModelHardCrashEnum testHardCrashVehicle = TestCarModelHardCrashEnum.Storm;

        [SerializeField]
        protected GameObject warningExitText;

        [SerializeField]
        protected Button mobileExitButton;

        /// <summary>
        /// escapeCoroutine is non-null while the exit warning is up. escapePressed is set every
        /// frame from input and polled by that coroutine.
        /// </summary>
        protected IEnumerator escapeCoroutine;
        protected bool escapePressed;

        protected int lastCount;
        /// <summary>
        /// Set once the finish has been reported. After that, Escape exits at once without a
        /// warning or an exit report.
        /// </summary>
        protected bool isSendGameEndAnalys = false;

        private List<Transform> localPlayers;

        /// <summary>
        /// Walks CameraControllers in order. A controller that is not a FollowCameraSplit, has no
        /// OnePlayerCameraManager, or comes after every human already has a camera is deactivated.
        /// Each remaining one gets both full lists and the human at index playersCount. For
        /// example, 2 humans and 4 suitable split cameras: the first two follow humans 0 and 1 and
        /// the last two are turned off.
        /// </summary>
        private void UpdateCamera(List<Transform> cameraHumanTargets, List<Transform> cameraBotTargets = null)
        {
            int playersCount = 0;
            List<OnePlayerCameraManager> cameraPacks = new List<OnePlayerCameraManager>();

            foreach (var c in CameraControllers)
            {
                var splitCamera = c as FollowCameraSplit;
                if (splitCamera == null || playersCount >= cameraHumanTargets.Count)
                {
                    c.gameObject.SetActive(false);
                    continue;
                }

                var manager = splitCamera.GetComponent<OnePlayerCameraManager>();
                if (manager == null)
                {
                    c.gameObject.SetActive(false);
                    continue;
                }

                splitCamera.gameObject.SetActive(true);

                manager.SetBotsAndPlayers(cameraHumanTargets.ToArray(), cameraBotTargets?.ToArray());
                manager.SetTarget(cameraHumanTargets[playersCount].gameObject, playersCount);

                ++playersCount;
                cameraPacks.Add(manager);
            }

            // The front camera is always turned off first and only turned back on below when no
            // human got a split camera.
            if (lastFrontCameraController != null)
            {
                this.lastFrontCameraController.gameObject.SetActive(false);
            }
            if (playersCount == 0)
            {
                if (lastFrontCameraController == null)
                {
                    Logger.LogError("No cameras in the game");
                }
                else
                {
                    this.lastFrontCameraController.SetBotsAndPlayers(cameraHumanTargets.ToArray(), cameraBotTargets?.ToArray());
                    this.lastFrontCameraController.gameObject.SetActive(true);
                    // Unity's integer Random.Range excludes its maximum, so the index runs from 0
                    // to Count - 1.
                    var randomTarget = cameraBotTargets?.ToArray()[UnityEngine.Random.Range(0, cameraBotTargets.Count)].gameObject;
                    this.lastFrontCameraController.SetTarget(randomTarget, 0);
                    // In the bot-only case the front camera's own controllers become the available
                    // ones, and with human split cameras the available list is left empty.
                    _cameraControllersAvailable = this.lastFrontCameraController.GetComponents<CameraController>();
                    SetCamerasSplitScreen(new List<OnePlayerCameraManager> { lastFrontCameraController });
                }
            }
            else
            {
                SetCamerasSplitScreen(cameraPacks);
                _cameraControllersAvailable = new CameraController[0];
            }
        }

        public override void Start()
        {
            base.Start();

            // Cleared so that a new race reports its finish again.
            isSendGameEndAnalys = false;

            if (_isNetworkMode)
            {
                localPlayers = new List<Transform>();

                // Humans are the local players on this client, and bots are the non-null lobby
                // slots minus that count.
                Beholder.ReportRaceStart(
                    SceneManager.GetActiveScene().name,
                    humanPlayers: ClientScene.localPlayers.Count,
                    botPlayers: OnlineLobbyManager.Instance.lobbySlots.Where(x => x != null).Count() - ClientScene.localPlayers.Count
                );
            }
            else
            {
                // Locally, every non-bot lobby entry counts as human and the bots go in
                // botsInGame, with botPlayers left at 0.
                int humanPlayers = LocalLobbyManager.Instance.Players().Select(x => x.Value).Where(x => !x.IsBot).Count();
                Beholder.ReportRaceStart(
                    SceneManager.GetActiveScene().name,
                    humanPlayers: humanPlayers,
                    botPlayers: 0,
                    botsInGame: LocalLobbyManager.Instance.Players().Count - humanPlayers
                );
            }
            this.warningExitText.SetActive(false);
            this.mobileExitButton.gameObject.SetActive(false);
        }

        public override void Update()
        {
            List<BaseController> players = null;
            // Ranking happens only while playing with an end panel. Higher Score comes first, and
            // on a tie the smaller DistanceToNextWaypoint wins: with equal scores and distances 10
            // and 4, the car at 4 ranks first.
            if (this._isPlaying && EndGamePanel != null)
            {
                players = OnUpdatePlayersList();

                // Sort the players based on position
                players.Sort(delegate (BaseController p1, BaseController p2) {

                    int comparison = -p1.Score.CompareTo(p2.Score);
                    if (comparison == 0)
                    {
                        return p1.DistanceToNextWaypoint.CompareTo(p2.DistanceToNextWaypoint);
                    }
                    return comparison;
                });
            }

            base.Update();

            // The leader's finish is reported once, with the race time rounded to 2 decimals.
            if (!isSendGameEndAnalys && players != null && players[0].HasFinished)
            {
                Beholder.ReportRaceFinish(
                    SceneManager.GetActiveScene().name,
                    raceWinner: players[0].GetComponent<VehicleInformation>().LobbyName,
                    raceTime: Math.Round(_currentGameTime, 2));
                isSendGameEndAnalys = true;
            }

            // The first press shows the warning and starts a two-second window, and a second press
            // inside it exits. After the finish has been reported, one press exits straight away.
            escapePressed = Input.GetKeyUp(KeyCode.Escape) || Input.GetButtonUp("Cancel");
            if (escapeCoroutine == null && escapePressed)
            {
                escapePressed = false;

                if (isSendGameEndAnalys)
                {
                    ExitFromRace();
                }
                else
                {
                    StartCoroutine(escapeCoroutine = EscapeFromRace());
                }
            }
        }

        protected override void InitPlayers()
        {
            if (_isNetworkMode)
            {
                Logger.LogError("This function should not be called in network mode");
                return;
            }

            List<Transform> targetsForCameraHuman = new List<Transform>();
            List<Transform> targetsForCameraBot = new List<Transform>();

            int currentStartPositionIndex = 0;

            // With BotsFirstInStartingLine, OrderByDescending on IsBot puts bots (true) before
            // humans. Start positions are handed out in this order, one index per player.
            var players = (BotsFirstInStartingLine ? LocalLobbyManager.Instance.Players().Select(x => x.Value).OrderByDescending(x => x.IsBot).ToList() : new List<ILobbyPlayerInfo>(LocalLobbyManager.Instance.Players().Values));
            foreach (var player in players)
            {
                GameObject vehiclePrefab;
                if (player.VehicleSelectedIndex >= 0)
                {
                    vehiclePrefab = LocalLobbyManager.Instance.AvailableVehiclesPrefabs[player.VehicleSelectedIndex];
                }
                else
                {
                    vehiclePrefab = Resources.Load("cars/" + player.VehicleName) as GameObject;
                }

                GameObject playerGO = Instantiate(vehiclePrefab, StartPositions[currentStartPositionIndex],
                    Quaternion.Euler(new Vector3(0, this.StartAngleDegree, 0)));

                var controller = playerGO.GetComponent<BaseController>();
                // Controllers are stored by lobby Position, not by spawn order.
                _players[player.Position] = controller;
                controller.name = player.Name;

                var ai = playerGO.GetComponent<VehicleAI>();
                if (ai != null)
                {
                    // The AI drives only bot vehicles, and humans keep it inactive.
                    ai.Active = player.IsBot;
                }

                if (player.IsBot)
                {
                    targetsForCameraBot.Add(playerGO.transform);
                }
                else
                {
                    targetsForCameraHuman.Add(playerGO.transform);
                }
                ++currentStartPositionIndex;
            }

            UpdateCamera(targetsForCameraHuman, targetsForCameraBot);
        }

        /// <summary>
        /// Lays viewports out in two columns with (count + 1) / 2 rows, ordered by Position, and an
        /// odd last camera spans the full width. With 3 cameras: rows 2, height 0.5, rects
        /// (0,0.5,0.5,0.5), (0.5,0.5,0.5,0.5) and (0,0,1,0.5). isRightHalf true places a camera at
        /// x 0.
        /// </summary>
        protected void SetCamerasSplitScreen(List<OnePlayerCameraManager> cameras)
        {
            int camerasCount = cameras.Count;
            int linesCount = (camerasCount + 1) / 2;
            bool isRightHalf = true;
            float sideLength = 1f / linesCount;

            cameras = cameras.OrderBy(x => x.Position).ToList();
            for (int currentCamera = 0; currentCamera < camerasCount; ++currentCamera)
            {
                OnePlayerCameraManager controller = cameras[currentCamera];
                controller.SetRectToCamera(new Rect(isRightHalf ? 0f : 0.5f, 1f - sideLength * (currentCamera / 2 + 1), 1f / (isRightHalf && currentCamera == camerasCount - 1 ? 1f : 2f), sideLength));
                isRightHalf = !isRightHalf;
            }
        }

        /// <summary>
        /// Counts about two seconds in unscaled time, so a paused time scale doesn't stretch the
        /// window. A press seen during the window triggers ExitFromRace.
        /// </summary>
        private IEnumerator EscapeFromRace()
        {
            float time = 0;
            warningExitText.SetActive(true);
            while (time <= 2f)
            {
                yield return new WaitForEndOfFrame();
                time += Time.unscaledDeltaTime;

                if (escapePressed)
                {
                    ExitFromRace();
                }
            }

            // Clearing the reference lets the next Escape start a fresh window.
            escapeCoroutine = null;
            warningExitText.SetActive(false);
        }

        public virtual void ExitFromRace()
        {
            // An exit is reported only when no finish has been reported. The exit itself reuses
            // the back button's click handlers.
            if (!isSendGameEndAnalys)
            {
                Beholder.ReportRaceExit(
                    SceneManager.GetActiveScene().name,
                    Math.Round(_currentGameTime, 2)
                );
            }
            this.BackButton.onClick.Invoke();
        }

        /// <summary>
        /// The selected value's name is the prefab name loaded from Resources in test mode.
        /// </summary>
        public enum TestCarModelHardCrashEnum
        {
            Peralta,
            Teller,
            Underwood,
            Winchester,
            Blitz,
            Gallop,
            Storm,
            Twister,
            Chaser
        }
    }
}
