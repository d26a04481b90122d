/*
 * Lets the dead player resume from a spawn point that follows progress. Update moves the spawn
 * marker to the player whenever the player is alive, grounded and at least 30 units away. Resurect
 * shows the button, and CheckpointMark puts the player back at the marker with full life and mana,
 * and with physics, colliders and camera re-enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DrareTor;

public class RessurectTouch : MonoBehaviour
{
    public static RessurectTouch Instance;

    public GameObject btn_ressurect;

    GameObject spwan;
    CharacterController2D player;
    void Start()
    {
        Instance = this;
        player = GameManager.instance.Player;

        // An empty GameObject serves only as the spawn position marker.
        spwan = new GameObject();
        spwan.transform.position = player.transform.position;
    }

    private void Update()
    {
        if(!player.dead && player.grounded)
        {
            float distance = Vector2.Distance(player.transform.position, spwan.transform.position);
            // For example, with the spawn at x = 0 and the player grounded at x = 30, the spawn
            // jumps to x = 30.
            if(distance >= 30)
            {
                spwan.transform.position = player.transform.position;
                print("update ressurect pos.");
            }
        }
    }
    

    public virtual void OnPointerDown(PointerEventData data)
    {
    }

    public void Resurect()
    {
        btn_ressurect.SetActive(true);
    }
    
    public void CheckpointMark()
    {
       
        Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        player.ressurrection.ressurectionTimesInThisLevel++;
        player.dead = false;
        player.DisableRootMotion();
        player.damage.life = player.damage.MaxLife;
        player.mana._Mana = player.mana.maxMana;
        player.rootMotion.CutsceneMode = false;
        // Position is restored before physics and colliders come back on.
        player.transform.position = spwan.transform.position;

        List<Collider2D> cols = player.transform.GetComponents<Collider2D>().ArrayToList();
        player.transform.GetComponent<Rigidbody2D>().simulated = true;

        player.transform.GetComponent<CharacterController2D>().EnableCutsceneMode(0);

        cols.ForEach(x =>
        {
            x.enabled = true;
        });
        GameManager.instance.Camera.enabled = true;
        player.transform.parent = null;

        btn_ressurect.SetActive(false);
    }
}
