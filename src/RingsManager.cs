using UnityEngine;

/// <summary>
/// The rings of a car level, taken in order: a passed ring is hidden and the next one shown.
/// </summary>
public class RingsManager : MonoBehaviour
{
    public GameObject[] rings;

    public void NextRing(int instanceId)
    {
        for (int i = 0; i < rings.Length; i++)
        {
            if (rings[i].GetInstanceID() == instanceId)
            {
                rings[i].SetActive(false);
                if (i + 1 < rings.Length)
                {
                    rings[i + 1].SetActive(true);
                }
                return;
            }
        }
    }
}
