using UnityEngine;
using UnityEngine.UI;

namespace FarmSim
{
    /// <summary>
    /// Shows the level's tutorial text and the vehicle controls help.
    /// </summary>
    public class TutorialHandler : MonoBehaviour
    {
        public Text TutorialText;
        public GameObject VehicleControlsPanel;

        public void UpdateTutorialText(string text)
        {
            TutorialText.text = text;
        }

        public void VehicleControlsTuto()
        {
            VehicleControlsPanel.SetActive(true);
        }
    }
}
