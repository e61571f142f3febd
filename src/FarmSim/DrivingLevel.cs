/*
 * Base for a driving task: StartLevel is empty here, and StageComplete moves LevelManager on to
 * its next task.
 */
using UnityEngine;

namespace FarmSim
{
    public class DrivingLevel : MonoBehaviour
    {
        public GameObject tractorTrolley;

        public virtual void StartLevel()
        {
        }

        public virtual void StageComplete()
        {
            StageCompleteReal();
        }

        private void StageCompleteReal()
        {
            LevelManager.instance.StartNextTask();
        }
    }
}
