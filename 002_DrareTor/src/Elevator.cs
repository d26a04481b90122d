/*
 * Elevator that brings the player into a level, takes the player out, or returns the player to a
 * checkpoint, while driving its animator through idle, going-up, waiting and going-down states. On
 * an Exit elevator, the player entering the trigger starts PrepareToEnterCo. That coroutine lifts
 * and opens the car and links the player as Activator while the player overlaps EntryCollider.
 * Actuate acts only while the door is open: it runs CarryingPlayerToExitCo, which parks the player
 * on playerGrabPosition and then loads ToScene or shows the score panel. Enter and CheckPoint
 * elevators register as CheckPoint.LastCheckpoint, and CarryingPlayerToEnterCo lifts the player in
 * and then releases them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DrareTor;
using UnityEngine;

public class Elevator : MonoBehaviour, Actuable
{
    public enum elevatorType { Enter, Exit, CheckPoint }
    /// <summary>
    /// Numeric phase: 0 is idle, 1 is going up, 2 is waiting with the door open, and 4 is going
    /// down. OnTriggerEnter2D starts the entry sequence only from 0.
    /// </summary>
    public int CurrentState;
    public elevatorType type;
    public float GrabSpeed = .5f;
    public Transform playerGrabPosition;
    public Collider2D EntryCollider;
    [ReadOnlyInPlayMode]
    public Transform Player;
    [GetComponentHere(true, true)]
    public Animator animator;
    [Header("Animations")]
    [AnimatorStatesDropdown]
    public string Iddle;
    [AnimatorStatesDropdown]
    public string GoingUp;
    [AnimatorGetStateLength("GoingUp")]
    public float GoingUpDuration;
    [AnimatorStatesDropdown]
    public string waitingPlayer;
    [AnimatorStatesDropdown]
    public string GoingDown;
    [AnimatorGetStateLength("GoingDown")]
    public float GoingDownDuration;
    public LayerMask PlayerLayer;
    bool playerIsIn = false;
    /// <summary>
    /// Static, so every elevator shares it. Only one CarryingPlayerToEnterCo can move the player at
    /// a time, and later calls exit at once until the flag clears.
    /// </summary>
    static bool carryingPlayer;
    bool openDoor;
    public string ToScene;
    public bool disableScore;
    public AudioClip CongratulationsSFX;
    /// <summary>
    /// Set while PrepareToEnterCo runs. Trigger stay callbacks call OnTriggerEnter2D on every
    /// physics step, and this flag keeps them from restarting the coroutine.
    /// </summary>
    bool coroutineOn = false;
    private Coroutine enterCoroutine;

    private void Start()
    {
        // When the developer teleport preference is 1, the elevator skips the idle animation,
        // checkpoint registration and the entry carry.
        if (PlayerPrefs.HasKey("UseDeveloperTeleport")&& PlayerPrefs.GetInt("UseDeveloperTeleport") == 1)
        {
            return;
        }
        animator.CrossFade(Iddle, 0f);
        if (type == elevatorType.Enter)
        {
            // Enter elevators claim the checkpoint only when none exists yet, while CheckPoint
            // elevators always overwrite it.
            if (CheckPoint.LastCheckpoint == null)
            {
                CheckPoint.LastCheckpoint = this;
            }
            StartCoroutine(CarryingPlayerToEnterCo());
        }
        else if (type == elevatorType.CheckPoint)
        {
            CheckPoint.LastCheckpoint = this;
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (PlayerLayer.Contains(collision))
        {
            playerIsIn = true;
            // Only an idle Exit elevator with no sequence running starts; a running sequence is
            // stopped first before the new one is stored.
            if(CurrentState == 0 && coroutineOn == false && type == elevatorType.Exit)
            {
                coroutineOn = true;
                if(enterCoroutine != null)
                {
                    StopCoroutine(enterCoroutine);
                }
                enterCoroutine = StartCoroutine(PrepareToEnterCo());
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        // Repeats the enter logic on every physics step. playerIsIn is set again each time, and a
        // player still inside when the car returns to idle starts a new sequence.
        OnTriggerEnter2D(collision);
    }
    IEnumerator PrepareToEnterCo()
    {
        animator.CrossFade(GoingUp, 0f);
        CurrentState = 1;
        yield return new WaitForSeconds(GoingUpDuration);
        CurrentState = 2;
        animator.CrossFade(waitingPlayer, 0f);
        openDoor = true;
        // Runs once per frame while the player is in the trigger. Standing inside EntryCollider
        // links the player to this elevator. Leaving it after being linked clears the link and
        // ends the wait early.
        while (playerIsIn)
        {
            // Uses the entry collider's world bounds as a box and tests it against PlayerLayer.
            var col = Physics2D.OverlapArea(EntryCollider.bounds.min, EntryCollider.bounds.max, PlayerLayer);
            if (col != null)
            {
                var c = col.GetComponent<DrareTor.CharacterController2D>();
                c.Activator = this;
                Player = c.transform;
            }
            else if (Player != null)
            {
                var c = Player.GetComponent<DrareTor.CharacterController2D>();
                c.Activator = null;
                Player = null;
                break;
            }
            
            
            yield return new WaitForEndOfFrame();
        }
        // The door closes before the car goes down, so Actuate does nothing from this point on.
        openDoor = false;
        animator.CrossFade(GoingDown, 0f);
        CurrentState = 4;
        yield return new WaitForSeconds(GoingDownDuration);
        animator.CrossFade(Iddle, 0f);
        CurrentState = 0;
        coroutineOn = false;
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (PlayerLayer.Contains(collision))
        {
            playerIsIn = false;
          
        }
    }
    public void Actuate()
    {
        // Only true in the waiting phase. StopAllCoroutines ends PrepareToEnterCo so it cannot
        // send the car down while the exit carry runs.
        if (openDoor)
        {
            StopAllCoroutines();
            StartCoroutine(CarryingPlayerToExitCo());
            StopLevelSong();
        }
    }
    public void StopLevelSong()
    {
        AudioSingleton.instance.musicChannel.Stop();
        if (CongratulationsSFX != null)
        {
            AudioSingleton.instance.PlaySFX(CongratulationsSFX, transform.position, 1f);
        }
    }
    IEnumerator CarryingPlayerToExitCo()
    {
        float t = 0;
        // Physics is switched off so that the interpolation below alone controls the player's
        // position.
        Player.GetComponent<Rigidbody2D>().simulated = false;
        Player.GetComponent<CharacterController2D>().EnableCutsceneMode(1);
        // The Lerp factor t/GrabSpeed rises from near 0 to 1 and is applied to the current
        // position each frame, so the player eases onto the grab point. With GrabSpeed 0.5 this
        // takes about half a second.
        while (t<GrabSpeed)
        {
            t += Time.deltaTime;
            Player.position = Vector3.Lerp(Player.position, playerGrabPosition.position, t/ GrabSpeed);
            yield return new WaitForEndOfFrame();
        }
        // Every collider on the player and its children is disabled, and each sprite moves to the
        // Default layer five sorting orders lower.
        Array.ForEach(Player.GetComponentsInChildren<Collider2D>(), n => n.enabled = false);
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingLayerName = "Default");
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingOrder -= 5);
        // Parenting to the grab point makes the player follow the car while GoingDown plays.
        Player.parent = playerGrabPosition;
        Player.position = playerGrabPosition.position;
        animator.CrossFade(GoingDown, 0f);

        
        yield return new WaitForSeconds(GoingDownDuration);
        // If the scene has no score panel or score is disabled, ToScene loads directly with
        // half-second fades; otherwise the score panel is called.
        if(ScorePanel.instance == null || disableScore)
            SceneManagerExtension.LoadSceneWithFades(ToScene, 0.5f);
        else
            ScorePanel.instance.CallPanel();

    }
    public void RestartFromCheckpoint()
    {
        StartCoroutine(CarryingPlayerToEnterCo());
    }
    IEnumerator CarryingPlayerToEnterCo()
    {
        // Another elevator, or this one, is already carrying the player, so this call ends without
        // doing anything.
        if(carryingPlayer)
            yield break;
        carryingPlayer = true;
        CurrentState = 1;
        Player = GameManager.instance.Player.transform;
        Player.GetComponent<Rigidbody2D>().simulated = false;
        Player.GetComponent<CharacterController2D>().EnableCutsceneMode(1);
        Player.position = playerGrabPosition.position;
        // Records only the player's own colliders that are currently enabled, so the restore step
        // re-enables exactly those and leaves colliders that were already disabled off.
        var colliders = Player.GetComponents<Collider2D>().ToList();
        colliders.RemoveAll(x => x.enabled == false);
        colliders.ForEach(x => x.enabled = false);
        // Sprites go back to this sorting layer afterwards, not to whatever layer each had before.
        var playLayer = "Player";
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingLayerName = "Default");
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingOrder -= 5);
        Player.parent = playerGrabPosition;
        Player.position = playerGrabPosition.position;
        animator.CrossFade(GoingUp, 0f);
        yield return new WaitForSeconds(GoingUpDuration);
        // Undoes the setup above: physics back on, cutscene mode off, the recorded colliders
        // enabled, sorting raised by five, and the player unparented.
        Player.GetComponent<Rigidbody2D>().simulated = true;
        Player.GetComponent<CharacterController2D>().EnableCutsceneMode(0);
        Player.position = playerGrabPosition.position;
        colliders.ForEach(x => x.enabled = true);
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingLayerName = playLayer);
        Array.ForEach(Player.GetComponentsInChildren<SpriteRenderer>(), n => n.sortingOrder += 5);
        Player.parent = null;
        // Cleared before the car finishes its animation, so another carry can start while this car
        // is still going down.
        carryingPlayer = false;
        yield return new WaitForSeconds(.5f);
        animator.CrossFade(GoingDown, 0f);
        // Waits one frame so the animator has switched to GoingDown before that state's length is
        // read from layer 0.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        animator.CrossFade(Iddle, 0f);
        CurrentState = 0;
    }
}
