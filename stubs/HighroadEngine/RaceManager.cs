// A plain stand-in for the racing kit, written from this game's calls: the race, the local lobby,
// input and the camera controllers' base.
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.HighroadEngine
{
    public abstract class RaceManager : MonoBehaviour
    {
        public bool HumanPlayer = true;
        public int BotPlayers = 3;
        public int Laps = 3;
        public Vector3[] StartPositions;
        public float StartAngleDegree;
        public bool BotsFirstInStartingLine;
        public Transform[] Checkpoints;
        public Vector3[] AIWaypoints;
        public CameraController[] CameraControllers;
        public Button BackButton;
        public Text ScoreText1;
        public Text ScoreText2;
        public Text ScoreText3;
        public GameObject EndGamePanel;

        /// <summary>The racers: the spawned players, unless a NetworkRaceManager sets it.</summary>
        public Func<List<BaseController>> OnUpdatePlayersList;

        protected Dictionary<int, BaseController> _players = new Dictionary<int, BaseController>();
        protected CameraController[] _cameraControllersAvailable;
        protected bool _testMode;
        protected bool _isNetworkMode;
        protected bool _isPlaying;
        protected float _currentGameTime;

        /// <summary>Online is known before any Start, whatever the order of the components.</summary>
        protected virtual void Awake() => _isNetworkMode = OnlineLobbyManager.Instance != null;

        /// <summary>Spawns the lobby's players, or the test players for an empty lobby, and starts the race; online, the server starts it.</summary>
        public virtual void Start()
        {
            if (_isNetworkMode)
            {
                return;
            }
            OnUpdatePlayersList = () => _players.Values.ToList();
            if (LocalLobbyManager.Instance.Players().Count == 0)
            {
                InitTestMode();
            }
            InitPlayers();
            StartRace();
        }

        protected abstract void InitTestMode();

        protected abstract void InitPlayers();

        /// <summary>Humans take the controllers 0, 1... in lobby order; bots drive themselves.</summary>
        internal void StartRace()
        {
            _isPlaying = true;
            if (_isNetworkMode)
            {
                return;
            }
            int controllerId = 0;
            foreach (var player in LocalLobbyManager.Instance.Players().Values.OrderBy(p => p.Position))
            {
                _players[player.Position].EnableControls(player.IsBot ? -1 : controllerId++);
            }
        }

        /// <summary>Counts the race time; once every human has finished, the race ends and the end panel shows.</summary>
        public virtual void Update()
        {
            if (!_isPlaying)
            {
                return;
            }
            _currentGameTime += Time.deltaTime;
            var humans = OnUpdatePlayersList().Where(p => !(p.GetComponent<VehicleAI>() is VehicleAI ai && ai.Active)).ToList();
            if (humans.Count > 0 && humans.All(p => p.HasFinished))
            {
                _isPlaying = false;
                EndGamePanel?.SetActive(true);
            }
        }
    }

    public interface ILobbyPlayerInfo
    {
        int Position { get; }
        string Name { get; }
        string VehicleName { get; }
        int VehicleSelectedIndex { get; }
        bool IsBot { get; }
    }

    public class LocalLobbyPlayer : ILobbyPlayerInfo
    {
        public int Position { get; set; }
        public string Name { get; set; }
        public string VehicleName { get; set; }
        public int VehicleSelectedIndex { get; set; }
        public bool IsBot { get; set; }
    }

    public class LocalLobbyManager : Singleton<LocalLobbyManager>
    {
        public GameObject[] AvailableVehiclesPrefabs;

        protected Dictionary<int, ILobbyPlayerInfo> _players = new Dictionary<int, ILobbyPlayerInfo>();

        public Dictionary<int, ILobbyPlayerInfo> Players() => _players;

        public void AddPlayer(ILobbyPlayerInfo player) => _players[player.Position] = player;
    }

    public interface IActorInput
    {
        void MainActionPressed();
        void MainActionDown();
        void MainActionReleased();
        void AltActionPressed();
        void AltActionDown();
        void AltActionReleased();
        void UpReleased();
        void DownReleased();
        void HorizontalPosition(float value);
        void VerticalPosition(float value);
    }

    /// <summary>Reads each registered player's controls every frame.</summary>
    public abstract class InputManager : Singleton<InputManager>
    {
        protected Dictionary<int, IActorInput> _players = new Dictionary<int, IActorInput>();

        public void SetPlayer(int controllerId, IActorInput player) => _players[controllerId] = player;

        protected virtual void Update()
        {
            foreach (var player in _players.ToList())
            {
                HandleKeyboardForPlayer(player.Key + 1, player.Value);
            }
        }

        protected abstract void HandleKeyboardForPlayer(int number, IActorInput p);

        public void HorizontalPosition(IActorInput p, float value) => p.HorizontalPosition(value);

        public void VerticalPosition(IActorInput p, float value) => p.VerticalPosition(value);

        public void MainActionButtonPressed(IActorInput p) => p.MainActionPressed();

        public void MainActionButtonDown(IActorInput p) => p.MainActionDown();

        public void MainActionButtonReleased(IActorInput p) => p.MainActionReleased();

        public void AltActionButtonPressed(IActorInput p) => p.AltActionPressed();

        public void AltActionButtonDown(IActorInput p) => p.AltActionDown();

        public void AltActionButtonReleased(IActorInput p) => p.AltActionReleased();
    }

    public abstract class CameraController : MonoBehaviour
    {
        public Transform[] HumanPlayers;
        public Transform[] BotPlayers;

        /// <summary>The Camera under the controller.</summary>
        protected Camera _camera;

        public abstract bool IsSinglePlayerCamera { get; }

        protected virtual void Awake() => _camera = GetComponentInChildren<Camera>();
    }
}
