/*
 * Runs one animal as a state machine keyed on startTask. Awake caches the animal's components and
 * starts the random-walk coroutine when the start task is RandomWalk. Update then sends Feeding,
 * Death, Attack and Chasing to their handlers each frame. Chasing steers the NavMeshAgent toward
 * Target until it is within ThresholdDistance, then switches to Attack, or to Idle when CanAttack
 * is false. Attack fires the attack animation every AttackRate seconds and queues a return to
 * chasing when the target moves off. A hit from a FarmerVehicle-tagged root kills the animal,
 * hands its Target to NearbyEnemy and destroys the object two seconds later.
 */
using UnityEngine;
using System.Collections;
using System;
namespace FarmSim
{
    [System.Serializable]
    public class AnimationTag
    {
        public string StringTag;
        public bool IsTrigger;

        public AnimationTag(string Tag,bool b)
        {

            StringTag = Tag;
            IsTrigger = b;
        }
    }


    [RequireComponent (typeof (Animator))]
    [RequireComponent (typeof (Rigidbody))]
    [RequireComponent(typeof(Collider))]
    public class AnimalHandler : MonoBehaviour
    {

        /// <summary>
        /// Behaviour state that Update reads each frame; written directly or through the Task
        /// setter.
        /// </summary>
        public AnimalTask startTask;
        public AnimationTag WalkTag;
        public AnimationTag RunTag;
        public AnimationTag FeedTag;
        public AnimationTag AttackTag;
        public AnimationTag ChaseTag;
        public AnimationTag DeathTag;
        public Transform Target;
        /// <summary>
        /// When this animal dies, this one gets SetTarget with this animal's Target, so it takes
        /// over the chase.
        /// </summary>
        public AnimalHandler NearbyEnemy;
        /// <summary>
        /// Time.time after which HandleAttack may fire the next attack.
        /// </summary>
        private float nextAttack;

        public float AttackRate;

        Animator myAnim;
        Rigidbody myRB;
        Collider myCollider;

        UnityEngine.AI.NavMeshAgent agentBehaviour;

        /// <summary>
        /// The RandomWalk enumerator is made once, so TriggerDeath can stop that same instance.
        /// </summary>
        IEnumerator myCoroutine;

        public Transform centerForwardTransform;
        public float AttackDamage;

        /* Random walker variaues */
        Vector3 worldTargetPos;
        /// <summary>
        /// Keeps a second vehicle collision from running TriggerDeath again.
        /// </summary>
        bool isDead = false;
        /// <summary>
        /// Last value written to the "walk" bool, so SetWalkBool skips repeated Animator calls.
        /// </summary>
        bool isWalking = false;

        /*
         * This is just so that Wolf Attack does 
         * appropriate damag event to the player. 
         */
        public bool IsWolf = false;
        public bool isSheep = false;


        /* All these parameters are set in Editor */
        public float ThresholdDistance = 2.0f;
        public float walkSpeed = 10.0f;
        public bool CanAttack = true;
        public bool IsNeutralized = false;

        public AudioClip clip;

        // Use this for initialization
        void Awake()
        {
            myAnim = GetComponent<Animator>();
            myRB = GetComponent<Rigidbody>();
            myCollider = GetComponent<Collider>();

            // agentBehaviour stays null without a NavMeshAgent; TriggerDeath checks for that
            // before stopping it.
            if (GetComponent<UnityEngine.AI.NavMeshAgent>())
            {
                agentBehaviour = GetComponent<UnityEngine.AI.NavMeshAgent>();
            }

            myCoroutine = RandomWalk();
            if (startTask == AnimalTask.RandomWalk)
            {
                StartCoroutine(myCoroutine);
            }

            // Scales sheep by the current level; other animals keep their size.
            SetSize();

        }

        /// <summary>
        /// Write-only alias for startTask.
        /// </summary>
        AnimalTask Task
        {
            set
            {
                startTask = value;
            }
        }


        /// <summary>
        /// Clears the chase, attack and feed bools, sets Idle and stops the agent. It also sets
        /// IsNeutralized, which the group manager's IsGroupNeutralized reads.
        /// </summary>
        public void Idlize()
        {
            ResetAnimationTag(ChaseTag);
            ResetAnimationTag(AttackTag);
            ResetAnimationTag(FeedTag);
            startTask = AnimalTask.Idle;
            IsNeutralized = true;
            agentBehaviour.isStopped = true;
        }


        // Update is called once per frame
        void Update()
        {
            // Idle and RandomWalk have no case here; random walking runs in the coroutine instead.
            switch (startTask)
            {
                case AnimalTask.Feeding:
                    HandleFeeding();
                    break;

                case AnimalTask.Death:
                    // Reached only when startTask is set to Death outside TriggerDeath, since
                    // TriggerDeath sets enabled to false.
                    TriggerDeath();
                    if (NearbyEnemy != null)
                    {
                        NearbyEnemy.SetTarget(Target);//This guy chases the other guy.
                    }
                    break;

                case AnimalTask.Attack:
                    HandleAttack();
                    break;

                case AnimalTask.Chasing:
                    HandleChase(CanAttack);
                    break;

            }
        }

        public void HandleFeeding()
        {
            // Runs every frame while Feeding, so FeedTag is set and logged again each frame.
            Debug.Log("Feed");
            SetAnimationTag(FeedTag);
        }

        public void ApplyDamage()
        {
            // The single & evaluates both sides, so GameplayManager.Instance is read even for
            // non-wolves. Damage also needs a HealthManager on Target.
            if(IsWolf & GameplayManager.Instance.CanApplyDamage)
            {
                Target.GetComponent<HealthManager>().ApplyDamage(AttackDamage);
            }
        }


        public void HandleAttack()
        {
            if (IsInAttackDistance)
            {
                if (Time.time > nextAttack)
                {
                    ResetAnimationTag(ChaseTag);
                    // With AttackRate 1.5 and an attack at 10.0, the next attack is allowed only
                    // after 11.5.
                    nextAttack = Time.time + AttackRate;
                    SetAnimationTag(AttackTag);
                }
            }
            else if (!IsInvoking("SwitchToChase"))
            {
                // The animal switches back to chasing one second after the target leaves range;
                // one switch is queued at a time.
                Invoke("SwitchToChase", 1.0f);
            }
        }

        public void SetTarget(Transform T)
        {

            // Dead animals ignore new targets, so a partner's death cannot revive them into a
            // chase.
            if (startTask == AnimalTask.Death)
            {
                return;
            }
            Target = T;
            SwitchToChase();
            ResetAnimationTag(FeedTag);
        }

        /// <summary>
        /// Called from Update with CanAttack. In range, true switches to Attack and false idles the
        /// animal; out of range it keeps steering. Target must be set.
        /// </summary>
        public void HandleChase(bool IsAttackChase = true)
        {

            if (IsInAttackDistance)
            {
                if (IsAttackChase)
                {
                    SwitchToAttack();
                }
                if (CanAttack == false)
                {
                    Idlize();
                }
            }
            else
            {
                // The destination is refreshed every frame, so the agent follows a moving target.
                agentBehaviour.SetDestination(Target.position);
            }
        }

        /// <summary>
        /// Also invoked by name from HandleAttack, so renaming it breaks that delayed call.
        /// </summary>
        public void SwitchToChase()
        {
            agentBehaviour.isStopped = false;
            Task = AnimalTask.Chasing;
            ResetAnimationTag(AttackTag);
            SetAnimationTag(ChaseTag);
        }

        public void SwitchToAttack()
        {
            agentBehaviour.isStopped = true;
            Task = AnimalTask.Attack;
            SetAnimationTag(AttackTag);
            ResetAnimationTag(ChaseTag);
        }

        public bool IsInAttackDistance
        {
            get
            {
                // Inclusive check: with ThresholdDistance 2, a target exactly 2.0 away counts as
                // in range.
                return (Vector3.Distance(Target.position, transform.position) <= ThresholdDistance);
            }
        }

        public void SetAnimationTag(AnimationTag animTag)
        {
            if (animTag.IsTrigger)
            {
                myAnim.SetTrigger(animTag.StringTag);
            }
            else
            {
                myAnim.SetBool(animTag.StringTag, true);
            }
        }

        public void ResetAnimationTag(AnimationTag animTag)
        {
            // Always clears as a bool, even for tags that SetAnimationTag fires as triggers.
            myAnim.SetBool(animTag.StringTag, false);
        }

        /// <summary>
        /// Loops until TriggerDeath stops it. Each pass waits 3 to 9 seconds, then faces a point
        /// 100 units away in a random direction. It pushes the rigidbody forward at walkSpeed for 1
        /// to 2 seconds, re-aiming each frame, then stops.
        /// </summary>
        IEnumerator RandomWalk()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 9f));
            float t = 0;
            float maxT = 0;
            while (true)
            {
                if (UpdateTargetPos() == true)
                {
                    // Matching the animal's height makes LookRotation turn only around the
                    // vertical axis.
                    worldTargetPos.y = transform.position.y;
                    gameObject.transform.rotation = Quaternion.LookRotation(worldTargetPos - gameObject.transform.position);

                    t = 0;
                    maxT = UnityEngine.Random.Range(1f, 2f);
                    SetWalkBool(true);
                    yield return null;
                    while (t < maxT)
                    {
                        worldTargetPos.y = transform.position.y;
                        gameObject.transform.rotation = Quaternion.LookRotation(worldTargetPos - gameObject.transform.position);
                        // Velocity follows centerForwardTransform's facing, not this transform's.
                        myRB.velocity = centerForwardTransform.forward * walkSpeed;
                        yield return null;
                        t += Time.deltaTime;
                    }
                }
                SetWalkBool(false);
                myRB.velocity = Vector3.zero;
                yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 9f));
            }
        }
        bool UpdateTargetPos()
        {
            // Picks a point on a circle of radius 100 around centerForwardTransform in the XZ
            // plane; ran = π/2 lands 100 units along +z. It always returns true.
            float ran = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
            worldTargetPos = centerForwardTransform.position;
            worldTargetPos.x += 100 * Mathf.Cos(ran);
            worldTargetPos.z += 100 * Mathf.Sin(ran);
            return true;
        }


        void OnCollisionEnter(Collision collision)
        {
            // The tag is checked on the collider's root object, so any child collider of the
            // vehicle counts.
            if (!isDead && collision.collider.transform.root.gameObject.CompareTag("FarmerVehicle"))
            {
                TriggerDeath();
            }
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("IdleZone"))
            {
                Idlize();
            }

            // Plays clip only if one is assigned, and needs an AudioSource on this object.
            if (col.CompareTag("Player") && clip) {
                gameObject.GetComponent<AudioSource>().PlayOneShot(clip);
            }
        }

        public void TriggerDeath()
        {
            // Setting Death first makes later SetTarget calls on this animal return early.
            Task = AnimalTask.Death;

            if (agentBehaviour)
            {
                agentBehaviour.isStopped = true;
            }

            if (NearbyEnemy)
            {
                NearbyEnemy.SetTarget(Target);//This guy chases the other guy.
            }

            ResetAnimationTag(AttackTag);
            SetAnimationTag(DeathTag);

            // Stops the random walk even if it was never started, using the instance made in
            // Awake.
            StopCoroutine(myCoroutine);
            isDead = true;
            // Kinematic and with its collider off, the body stops colliding; Destroy removes it
            // after 2 seconds, and disabling the component stops Update.
            myRB.isKinematic = true;
            myCollider.enabled = false;
            Destroy(gameObject, 2);
            enabled = false;
        }

        private void SetWalkBool(bool newWalkBool)
        {
            if (newWalkBool == isWalking)
                return;

            isWalking = newWalkBool;
            myAnim.SetBool("walk", isWalking);
        }

        private void SetSize()
        {
            if (isSheep)
            {
                // Level 1 gives scale 0.5; level 11 gives 0.5 + 10 × 0.05 = 1.0.
                float scalingFactor = 0.5f + (UserPrefs.currentLevel - 1) * 0.05f;
                gameObject.transform.localScale = new Vector3(scalingFactor, scalingFactor, scalingFactor);
            }
        }
    }
}
