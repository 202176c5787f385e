/*
 * Writes "V" followed by Application.version into a Text, using the serialized one or else a Text
 * on the same GameObject.
 */
namespace HardCrash.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class GameVersionText : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        private void Start()
        {
            this.text = this.text ?? GetComponent<Text>();
            if (this.text != null)
            {
                this.text.text = "V" + Application.version;
            }
        }
    }
}
