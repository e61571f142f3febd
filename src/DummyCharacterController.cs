/*
 * Sets a background character's animation once. Start caches the Animator, shows ObjectToShow if
 * it is set, then switches on dummyTasks to turn on one animator bool or fire the ScareCrow
 * trigger. TO swaps ObjectToShow for ToggleObject.
 */
using UnityEngine;

public class DummyCharacterController : MonoBehaviour
{
    public GameObject ObjectToShow;
    public DummyTask dummyTasks;

    Animator Anim;

    public GameObject ToggleObject;
    private void Start()
    {
        // Anim must be fetched before ProcessDummy, which uses it in every case except the default
        // one.
        Anim = GetComponent<Animator>();
        ProcessDummy();
    }


    void ProcessDummy()
    {
        if (ObjectToShow)
            ObjectToShow.SetActive(true);
        switch (dummyTasks)
        {
            case DummyTask.Carry_And_Walk:
                Anim.SetBool("Carry", true);
                Anim.SetBool("Walking", true);
                break;
            case DummyTask.Talk:
                Anim.SetBool("Talk", true);
                break;
            case DummyTask.Counting:
                Anim.SetBool("Counting", true);
                break;
            case DummyTask.Happy:
                Anim.SetBool("Happy", true);
                break;
            case DummyTask.ScareCrow:
                Anim.SetTrigger("ScareCrow");
                break;
            case DummyTask.Fishing_Loop:
                Anim.SetBool("FL", true);
                break;
            default:
                break;
        }
    }

    public void TO()
    {
        ObjectToShow.SetActive(false);
        ToggleObject.SetActive(true);
    }
}
