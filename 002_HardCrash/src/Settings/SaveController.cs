using System.IO;
using UnityEngine;

namespace HardCrash.Settings {
/// <summary>
/// Single persistent instance that loads the music settings at start and writes them on quit.
/// </summary>
public class SaveController : MonoBehaviour {
	protected static SaveController instance;

	protected virtual void Start() {
		if (instance == null) { //When it's null we're the first, so let's keep this one
			instance = this;
			Load();
			DontDestroyOnLoad(this); //Keep this GameObject through scene changes
		} else
			Destroy(this); //This isn't the first, destroy this
	}

	public virtual void OnApplicationQuit() {
		Save();
	}

	public virtual void Save() {
		// The file is named after the MusicSettings type with a .hc extension, and Load must build
		// the same path.
		string path = Application.persistentDataPath + "/" + typeof(MusicSettings).Name + ".hc";
		// FileMode.Create truncates any existing file, so each save replaces the previous one.
		StreamWriter writer = new StreamWriter(new FileStream(path, FileMode.Create, FileAccess.Write));
		writer.WriteLine(MusicSettings.Instance.Save());
		writer.Close();
		Debug.Log("Save to : " + path);
	}

	public virtual void Load() {
		string path = Application.persistentDataPath + "/" + typeof(MusicSettings).Name + ".hc";
		// With no file yet, the settings keep their current values and only the log line runs.
		if (File.Exists(path)) {
			StreamReader reader = File.OpenText(path);
			MusicSettings.Instance.Load(reader.ReadToEnd());
			reader.Close();
		}
		Debug.Log("Load from : " + path);
	}
}
}
