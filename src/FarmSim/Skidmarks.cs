using UnityEngine;

namespace FarmSim
{
    /// <summary>
    /// Picks the marks the farm vehicle leaves on the field: only the marks of the current job are
    /// shown.
    /// </summary>
    public class Skidmarks : MonoBehaviour
    {
        public static Skidmarks instance;

        /// <summary>
        /// Indexed by FarmersJob; an empty entry means that job leaves no marks.
        /// </summary>
        public GameObject[] marks = { };

        void Awake()
        {
            instance = this;
        }

        public void UpdateSkidmarkType(FarmersJob job)
        {
            for (int i = 0; i < marks.Length; i++)
            {
                if (marks[i])
                {
                    marks[i].SetActive(i == (int)job);
                }
            }
        }
    }
}
