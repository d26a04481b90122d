/*
 * From Start, spawns an activated copy of the laser prefab at EmissionPosition every Cadence
 * seconds. The loop checks disabled only before each shot, so setting the flag stops emission
 * after the current wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public GameObject laser;
    public bool disabled;
    public Transform EmissionPosition;
    public float Cadence = 5f;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LaserEmissor());
    }

    public IEnumerator LaserEmissor()
    {
        while (!disabled)
        {
            GameObject aux = Instantiate(laser, EmissionPosition.position, Quaternion.identity);
            aux.SetActive(true);
            yield return new WaitForSeconds(Cadence);
        }
    }

    void Update()
    {
    }
}
