/*
 * Drives a networked vehicle from either side of the connection. The local player's copy finds the
 * race manager once, registers its controller with a HardCrash race manager, then each frame sends
 * its steering and gas values through CallCmdUpdateSteerAndGasPedalValues and fills the score
 * texts. Remote copies instead copy the synced SteerValue and GasPedalValue into their controller.
 * Enabling and disabling controls reaches the controller only on the local player.
 */
using MoreMountains.HighroadEngine;
using UnityEngine;
using UnityEngine.Networking;

public class NetworkVehicleControllerHC : NetworkVehicleController {

	public override void Update () {
		// Initialization is retried every frame until a NetworkRaceManager is found; remote copies
		// never set _initialized, so on them this block only looks up the controller.
		if (!_initialized) {
			if (_controller == null) {
				_controller = GetComponent<BaseController>();
			}
		
			if (isLocalPlayer) {
				_networkRaceManager=FindObjectOfType<NetworkRaceManager>();			
			
				if (_networkRaceManager != null) {
					// The cast yields null when the manager is not a HardCrash.RaceManager; the
					// vehicle then goes unregistered, but initialization still completes.
					HardCrash.RaceManager raceManagerHC = _networkRaceManager.RaceManager as HardCrash.RaceManager;
				
                    if( raceManagerHC != null ){
                        raceManagerHC.AddPlayerVehicle(_controller);
                    }
				
                	_initialized=true;
				}	
			}
		}

		if (isLocalPlayer) {
			CallCmdUpdateSteerAndGasPedalValues(_controller.CurrentSteeringAmount, _controller.CurrentGasPedalAmount);
			if (_initialized && _controller.IsPlaying) {
				_networkRaceManager.RaceManager.ScoreText1.text=string.Empty;
				_networkRaceManager.RaceManager.ScoreText2.text=PlayerName;
				// The lap shown is CurrentLap+1, capped at Laps: with 3 laps, CurrentLap 1 shows
				// "Lap 2/3", and CurrentLap 3 or more shows "Lap 3/3".
				_networkRaceManager.RaceManager.ScoreText3.text=string.Format("Lap {0}/{1}", (_controller.CurrentLap >= _networkRaceManager.RaceManager.Laps) ? _networkRaceManager.RaceManager.Laps : (_controller.CurrentLap+1), _networkRaceManager.RaceManager.Laps);
			}
		} else {
			_controller.CurrentSteeringAmount = SteerValue;
			_controller.CurrentGasPedalAmount = GasPedalValue;
		}
	}

	public override void EnableControls() {
		if (isLocalPlayer) {
			_controller.EnableControls(playerControllerId);
		}
	}

	public override void DisableControls() {
		if (isLocalPlayer) {
			_controller.DisableControls(playerControllerId);
		}
	}
	public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
		return base.OnSerialize(writer, forceAll);
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState) {
		base.OnDeserialize(reader, initialState);
	}
}
