/*
 * On every enable MotherSpiderComplement restarts an endless coroutine that waits
 * ThrowWebEverySeconds and then spawns a pooled WebPrefab at Target. No web is spawned while
 * walkerEnemy is stunned or dead.
 */
using DrareTor;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(WalkerEnemy))]
public class MotherSpiderComplement : MonoBehaviour
{
    [GetComponentHere(true, true)]
    public WalkerEnemy walkerEnemy;

    public GameObject WebPrefab;
    public float ThrowWebEverySeconds = 5;
    public Transform Target;

    bool coroutineStarted = false;

    private void OnEnable()
    {
        // Stopping first prevents two loops from running after a re-enable.
        StopAllCoroutines();
        StartCoroutine(ThrowWeb());
    }

    IEnumerator ThrowWeb()
    {
        coroutineStarted = true;
        while (true)
        {
            // The wait comes before the spawn, so the first web appears a full interval after
            // enabling.
            yield return new WaitForSeconds(ThrowWebEverySeconds);
            if (!walkerEnemy.stunned && !walkerEnemy.dead)
            {
                GameObject a = UniversalObjectPooling.PooledInstantiate(WebPrefab, Target.position, Quaternion.identity);
            }
        }
    }

}
