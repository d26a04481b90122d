/*
 * Keeps a bat idle at its spawn point until wake.Trigger fires, then plays its wake move
 * animation. Afterwards it waits until the camera is 20 units or more from that spawn point. It
 * then teleports back and resets through OnEnable, so it can be woken again.
 */
using UnityEngine;
using System.Collections;

namespace DrareTor
{
    public class Bat : CharacterBase
    {
        [System.Serializable]
        public class Wake
        {
            public TriggerBox Trigger;
            public MoveAnimation animation;
        }
        public Wake wake;
        [ReadOnlyInPlayMode]
        public bool waked;
        [ReadOnlyInPlayMode]
        public Vector3 StartPosition;

        public override void Start()
        {
            base.Start();
        }
        void Awake()
        {
            // The spawn position is recorded once, and each reset returns the bat here.
            StartPosition = transform.position;
        }
        public override void OnEnable()
        {
            base.OnEnable();
            waked = false;
            CrossFade(idle.IdleAnimation);
        }
        public override void FixedUpdate()
        {
            // Root motion is applied even while dead or in a cutscene, because it comes before the
            // early return.
            if (rootMotion.UseRootMotion)
                HandleRootMotion();

            if (dead || rootMotion.CutsceneMode)
                return;

            HandleTimeCounters();
            CheckToWake();
        }
        void CheckToWake()
        {
            // The waked flag makes the trigger fire only once per reset cycle.
            if (!waked && CheckTrigger(wake.Trigger))
            {
                wake.animation.Play();
                waked = true;
                StartCoroutine(WaitPlayerToRespawn());
            }
        }

        IEnumerator WaitPlayerToRespawn()
        {
            yield return new WaitForSeconds(wake.animation.duration);
            // The distance is measured from the spawn point, not the bat. A camera 25 units from
            // it ends the wait.
            while (Vector3.Distance(StartPosition, Camera.main.transform.position) < 20)
            {
                print(Vector3.Distance(transform.position, Camera.main.transform.position));
                yield return new WaitForEndOfFrame();
                // A bat that dies while waiting is never reset.
                if (dead)
                    yield break;
            }
            transform.position = StartPosition;
            // OnEnable is called directly to clear waked and restore the idle animation.
            OnEnable();
        }
    }
}
