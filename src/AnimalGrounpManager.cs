/*
 * Drives the AnimalHandler components under this object as one group. Start collects them, and
 * TriggerAllAnimals points every member at a target: the one passed in, or Targert when none is
 * given. HasRecoiled polls whether a recoil has ended, which it has once no member is still
 * Chasing; it clears IsRecoiling at that point. NeutralizeAnimals idles every member, and
 * IsGroupNeutralized reports whether each one has IsNeutralized set.
 */
using UnityEngine;

using FarmSim;

public class AnimalGrounpManager : UnityBase
{
    public Transform Targert;
    public AnimalHandler[] Animals;
    
    [HideInInspector]
    public bool IsRecoiling;
    public bool SetTargetInStart = false;

    // Use this for initialization
    void Start()
    {
        Animals = GetComponentsInChildren<AnimalHandler>();
        if(SetTargetInStart)
        {
            // Delayed one second, and called by name, so renaming Set breaks the call without a
            // compile error.
            Invoke("Set", 1.0f);
        }
    }
    void Set()
    {
        TriggerAllAnimals();
    }

    public void TriggerAllAnimals(Transform _Target=null)
    {
        foreach (AnimalHandler animal in Animals)
        {

            if(_Target)
            {
                animal.SetTarget(_Target);
            }
            else
            {
                animal.SetTarget(Targert);
            }
        }
    }
    public bool HasRecoiled()
    {
        if(IsRecoiling==false)
        {
            return true;
        }

        foreach (AnimalHandler animal in Animals)
        {
            // Every member must have stopped Chasing before the group counts as recoiled.
            if(animal.startTask==AnimalTask.Chasing)
            {
                return false;
            }
        }

        IsRecoiling = false;

        return !IsRecoiling;
    }

    public void NeutralizeAnimals()
    {
        foreach (AnimalHandler animal in Animals)
        {
            animal.Idlize();
        }
    }

    public bool IsGroupNeutralized()
    {
        foreach (AnimalHandler animal in Animals)
        {
            if (animal.IsNeutralized==false)
            {
                return false;
            }
        }

        // An empty Animals array also gives true here.
        return true;
    }

}
