/*
 * Tracks a harvester's progress through trigger contacts. Field contacts are counted so the
 * rotating part spins while the harvester overlaps any field. Each FieldBlock entered disables its
 * CropHandler, adds one percent to the HUD bar and adds some trash, and the hundredth block ends
 * the task. A coroutine started in Start drains the trash over time and plays the particles while
 * any remains.
 */
using System.Collections;
using UnityEngine;

namespace FarmSim
{
    public class Harvester : MonoBehaviour
    {
        /// <summary>
        /// Counts overlapping Field colliders, so leaving one of two fields keeps the part
        /// spinning.
        /// </summary>
        int isOnField;
        int percentageLandPloughed;
        float collectedTrash;
        public ParticleSystem trashParticles;

        private void OnTriggerEnter(Collider other)
        {
            Debug.Log("Entering: " + other.gameObject.tag);

            if (other.gameObject.CompareTag("Field"))
            {
                isOnField++;
                GetComponentInChildren<TweenRotation>().enabled = true;

            }
            else if (other.gameObject.CompareTag("FieldBlock"))
            {
                GetComponentInChildren<TweenRotation>().enabled = true;
                other.gameObject.GetComponent<CropHandler>().enabled = false;
                percentageLandPloughed++;
                // Each block adds 0.8 and the coroutine drains 1 per second, so a single block
                // gives 0.8 seconds of particles.
                collectedTrash += 0.8f;
                Debug.Log(percentageLandPloughed);
                // Example: 37 blocks give 0.37.
                CropManager.instance.HUD.UpdateProgressBar((1f / 100f) * percentageLandPloughed);
                if (percentageLandPloughed >= 100)
                {
                    // Turning off the harvester's own colliders stops further block counts, so
                    // StartNextTask runs once.
                    var colliders = GetComponents<Collider>();
                    foreach (var col in colliders)
                    {
                        col.enabled = false;
                    }
                    LevelManager.instance.StartNextTask();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.CompareTag("Field"))
            {
                isOnField--;
                isOnField = Mathf.Max(0, isOnField);
                if (isOnField == 0)
                {
                    GetComponentInChildren<TweenRotation>().enabled = false;
                }
            }
        }

        void Start()
        {
            StartCoroutine(handleTrash());
        }
        IEnumerator handleTrash()
        {
            bool disposingTrash = false;

            while (true)
            {
                if (disposingTrash && collectedTrash <= 0.0f)
                {
                    disposingTrash = false;
                    trashParticles.Stop();
                }
                else if (!disposingTrash && collectedTrash > 0.0f)
                {
                    disposingTrash = true;
                    trashParticles.Play();
                }

                collectedTrash -= Time.deltaTime;
                collectedTrash = Mathf.Max(0.0f, collectedTrash);
                yield return null;
            }
        }
    }
}
