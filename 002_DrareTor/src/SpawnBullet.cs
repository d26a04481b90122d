/*
 * Spawns the bullet prefab at a set point with this object's rotation, restarting the cooldown
 * timer that Player counts down and checks.
 */
using UnityEngine;

public class SpawnBullet : MonoBehaviour {
  public GameObject bulletObject;

  public Transform spawnPosition;
  
  public float timeNextShot;
  public float timer;

  public void Spawn() {
    if (bulletObject != null) {
      GameObject bullet = Instantiate(bulletObject, spawnPosition.position, Quaternion.identity);
      bullet.transform.eulerAngles = transform.eulerAngles;
      timer = timeNextShot;
    }
  }
}
