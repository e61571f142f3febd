using System.Collections;
using UnityEngine;

/// <summary>
/// MonoBehaviour that can also run a method group after a delay, beside the engine's Invoke by name.
/// </summary>
public class UnityBase : MonoBehaviour
{
    public void Invoke(System.Action action, float delay)
    {
        StartCoroutine(InvokeAfter(action, delay));
    }

    IEnumerator InvokeAfter(System.Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
