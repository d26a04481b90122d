/*
 * NPC alternates between walking (state 1) and idling (state 0). ChangeState plays the matching
 * animation and reschedules itself through DelayedCall after a random time. At each switch it may
 * flip direction with ProbabilityToFlip percent, unless a dialogue is running. FixedUpdate yields
 * to root motion, stops when dead or in cutscene mode, and holds the idle animation during
 * dialogue. Otherwise it runs ground, wall and abyss detection, and in state 1 it walks and turns
 * back at the WalkScope edges.
 */
using DrareTor;
using System;
using UnityEngine;

public class NPC : WalkerBase
{
    [Serializable]
    public class ai
    {
        public float walkTimeMinRange;
        public float walkTimeMaxRange;
        public float idleTimeMinRange;
        public float idleTimeMaxRange;
        [Range(0,100)]
        public float ProbabilityToFlip;

        [ReadOnly]
        public Bounds WalkScope;

        public DialogueBox dialogueBox;
    }

    public ai Ai;

    [ReadOnlyInPlayMode]
    public int state;

    [ReadOnlyInPlayMode]
    public bool InDialog;

    public override void OnEnable()
    {
        // Each enable runs the base Start setup and then begins the cycle. From state 0 the first
        // switch enters walking.
        base.Start();
        ChangeState();
    }

    void ChangeState()
    {
        // Example: with walk times 2..4, the NPC walks for a random 2 to 4 seconds before
        // ChangeState switches it to idle.
        if(state == 0)
        {
            state = 1;
            an.CrossFade(walk.WalkAnimation, 0);
            MonobehaviourMethods.DelayedCall(this, ChangeState, UnityEngine.Random.Range(Ai.walkTimeMinRange, Ai.walkTimeMaxRange));
        }
        else
        {
            state = 0;
            an.CrossFade(idle.IdleAnimation, 0);
            MonobehaviourMethods.DelayedCall(this, ChangeState, UnityEngine.Random.Range(Ai.idleTimeMinRange, Ai.idleTimeMaxRange));
        }
    
        // Example: a ProbabilityToFlip of 25 flips the NPC on about a quarter of the switches.
        if(UnityEngine.Random.Range(0,100.001f) < Ai.ProbabilityToFlip)
        {
            if (Ai.dialogueBox == null || !Ai.dialogueBox.running)
            {
                Flip();
            }
        }
    }

    public void CheckLimit()
    {
        // The NPC flips only while it is heading further out: left of min while facing left, or
        // right of max while facing right.
        if(transform.position.x < Ai.WalkScope.min.x && !facingRight)
        {
            Flip();
        }
        else if (transform.position.x > Ai.WalkScope.max.x && facingRight)
        {
            Flip();
        }
    }

    public override void FixedUpdate()
    {
        if (rootMotion.UseRootMotion)
        {
            HandleRootMotion();
            return;
        }

        if (dead || rootMotion.CutsceneMode) return;

        if(Ai.dialogueBox != null && Ai.dialogueBox.running)
        {
            // During dialogue every physics step reapplies idle and skips movement, while the
            // state timer keeps running.
            an.CrossFade(idle.IdleAnimation, 0);
            return;
        }

        HandleGroundAndWallDetection();

        HandleAbyssDetection();

        if(state == 1)
        {
            HandleWalk();
            CheckLimit();
        }
    }
}
