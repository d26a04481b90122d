/*
 * Holds an enemy back until the player reaches it. On Start, the enemy is re-parented under a new
 * object on CullingLayer that carries an EnemyStarterTrigger. That trigger deactivates the enemy
 * until a PlayerLayer collider enters StartTrigger. Once active, the enemy deactivates itself
 * whenever it is more than DistanceFromCameraToDisable from the main camera.
 */
using UnityEngine;

public class EnemyStarter : MonoBehaviour
{
    public Bounds StartTrigger;
    public LayerMask PlayerLayer = (LayerMask)(1 << 8);
    public int CullingLayer = 14;
    public float DistanceFromCameraToDisable = 40;
    
    Vector3 initialPosition;
    public void Start()
    {
        initialPosition = transform.position;
        GameObject g = new GameObject();
        g.name = "Enemy Starter->" + gameObject.name;
        g.transform.position = transform.position;
        // After this, the trigger holder is the enemy's parent, and the trigger box stays where
        // the enemy started.
        gameObject.transform.parent = g.transform;
        g.layer = CullingLayer;
        EnemyStarterTrigger EST = g.AddComponent<EnemyStarterTrigger>();
        EST.Initialize(gameObject, StartTrigger, PlayerLayer);
    }
    public void Update()
    {
        if(Vector3.Distance(transform.position, Camera.main.transform.position) > DistanceFromCameraToDisable)
            gameObject.SetActive(false);
    }
}
