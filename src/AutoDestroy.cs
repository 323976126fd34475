/*
 * Destroys its own GameObject once the serialized delay, in seconds, has passed after Start.
 */
using System.Collections;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    [SerializeField] private float delay;

    private void Start()
    {
        StartCoroutine(DelayDestroy());
    }

    private IEnumerator DelayDestroy()
    {
        yield return new WaitForSeconds(delay);
        Destroy(gameObject);
    }
}
