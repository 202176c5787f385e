/*
 * Binds two UI sliders to the shared MusicSettings: Start copies the stored sound and music values
 * into the sliders, and the two setters write new values back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HardCrash.Settings.UI {

public class MusicSettingsUi : MonoBehaviour {
	[SerializeField]
	protected Slider soundSlider;
	[SerializeField]
	protected Slider musicSlider;

	protected virtual void Start() {
		soundSlider.value = MusicSettings.Instance.SoundValue;
		musicSlider.value = MusicSettings.Instance.MusicValue;
	}

	public virtual void SetMusicValue(float value) {
		MusicSettings.Instance.MusicValue = value;
	}

	public virtual void SetSoundValue(float value) {
		MusicSettings.Instance.SoundValue = value;
	}
}
}
