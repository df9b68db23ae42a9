/*
 * Pooled balloon that AerostatController drives through LiftForce and LiftHeight. FillBallon
 * resets lift to its start value, stores the blow listener and triggers Begin. BlowAway triggers
 * Destroy and starts a blowAnimationTime countdown. When the countdown ends, FixedUpdate calls the
 * listener's OnBlow and then the after-blow action once.
 */
using System;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.Aerostat
{
    [RequireComponent(typeof(Animator))]
    public class Ballon : MonoBehaviour, IWithID
    {
        private static readonly int beginTrigger = Animator.StringToHash("Begin");
        private static readonly int destroyTrigger = Animator.StringToHash("Destroy");

        public float Acceleration = 1;
        public float RopeLenght = 2;

        [HideInInspector] public float LiftForce;
        [SerializeField] private float startLiftForce = 2;

        [HideInInspector] public float LiftHeight;

        [SerializeField] private float blowAnimationTime;

        public float BlowAnimationTime => blowAnimationTime;

        [SerializeField] private LineRenderer ropeRenderer;

        public LineRenderer RopeRenderer => ropeRenderer;

        private int id;
        private float blowTimer;
        private Action afterBlowAction;

        private Animator animator;
        private IBollonBlow bollonBlow;
        
        public int ID
        {
            get => id;
            set => id = value;
        }

        public void FillBallon(IBollonBlow onBlow)
        {
            blowTimer = 0;
            LiftForce = startLiftForce;
            bollonBlow = onBlow;
            // The Animator is looked up on first use and cached.
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            animator.SetTrigger(beginTrigger);
        }

        public void BlowAway(Action afterBlowAction)
        {
            this.afterBlowAction = afterBlowAction;
            if (animator != null)
            {
                animator.SetTrigger(destroyTrigger);
            }

            // With a blowAnimationTime of zero or less, FixedUpdate never counts down, so neither
            // OnBlow nor the action runs.
            blowTimer = blowAnimationTime;
        }

        private void FixedUpdate()
        {
            if (blowTimer > 0)
            {
                blowTimer -= Time.deltaTime;
                if (blowTimer <= 0 && afterBlowAction != null)
                {
                    // bollonBlow comes from FillBallon, which must have run before.
                    bollonBlow.OnBlow(this);
                    afterBlowAction.Invoke();
                    afterBlowAction = null;
                }
            }
        }
    }
}
