/*
 * Holds melodies, a reference clip and a win event for the inspector; Won only logs.
 */
using UnityEngine;

public class MelodyData : MonoBehaviour {

    public Melody[] Melodies;
    public bool LevelCompleteOnWin;
    public AudioClip ReferenceClip;
    public UnityEngine.Events.UnityEvent EventOnWining;
    public void Won()
    {
        Debug.Log("Won");
    }

  
}
