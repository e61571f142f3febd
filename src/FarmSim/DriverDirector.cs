/*
 * Points a direction arrow at a target while directing is on. EnableDir stores the target and
 * shows the arrow, Update turns the arrow toward it each frame, and DisableDir hides it.
 * HideAnimals deactivates every Animals object after two seconds.
 */
using System.Collections;
using UnityEngine;


namespace FarmSim
{
    public class DriverDirector : MonoBehaviour
    {
        public GameObject dirArrow;
        Vector3 targetPos;
        public GameObject[] Animals;
        bool isDirecting;

        public void EnableDir(Vector3 newTargetPos)
        {
            isDirecting = true;
            targetPos = newTargetPos;
            // The target takes the arrow's own height, so LookAt keeps the arrow level.
            targetPos.y = dirArrow.transform.position.y;
            dirArrow.SetActive(true);
        }


        public void DisableDir()
        {
            isDirecting = false;
            dirArrow.SetActive(false);
        }

        public IEnumerator HideAnimals()
        {
            yield return new WaitForSeconds(2);
            foreach (var item in Animals)
            {
                item.SetActive(false);
            }
        }


        private void Update()
        {
            if (isDirecting)
            {
                dirArrow.transform.LookAt(targetPos);
            }
        }
    }
}
