/*
 * Moves one pedestrian along the pedestrian road graph with a small timed state machine, and swaps
 * its idle and walk clips over time. Each UpdateProcess call runs one state step and then the
 * nested AnimatorHandler. The walking states turn and move the presenter transform toward a
 * target, snap it to the ground at most every 0.1 s, and feed speed into the animator's Velocity
 * float. When the forward box sensor overlaps an obstacle, the pedestrian stops, turns in place,
 * alternating sides, until the box is clear, walks to a ground point found under the sensor, and
 * then resumes toward its road point. UpdateStepTimer reports footstep positions, and Deinit hands
 * the animator back its original controller, so it must run last.
 */
using System.Collections.Generic;
using Brarorix.Top.Mission.RoadSystem;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    internal class PedestrianController
    {
        /// <summary>
        /// Inactive is a dead end: no state step in this class moves out of it, so the pedestrian
        /// stays still from then on.
        /// </summary>
        public enum State
        {
            Inactive = -1,
            TimedTransition,
            WalkToNextPoint,
            WalkToAvoidPoint,
            SearchAvoidPointRight,
            SearchAvoidPointLeft,
            SetNewNextPoint,
            SetAvoidPoint,
        }

        /// <summary>
        /// Seconds between footstep reports from UpdateStepTimer, not a distance.
        /// </summary>
        private const float stepLength = 0.6f;
        /// <summary>
        /// How far down SetAvoidPoint looks from the sensor for ground to place an avoid point on.
        /// </summary>
        private const float avoidRayLength = 1.3f;
        /// <summary>
        /// The ground ray starts 1 m above the pivot, so 1.3 m finds ground from 1 m above to 0.3 m
        /// below the pivot.
        /// </summary>
        private const float groundRayLength = 1.3f;
        /// <summary>
        /// Interval between ground snaps; also used as the lower bound of the start delay and as
        /// the damp time of the Velocity parameter.
        /// </summary>
        private const float raycastOnGroundDelay = 0.1f;
        /// <summary>
        /// Default box half size; the constructor always replaces it with its argument.
        /// </summary>
        private readonly Vector3 sensorHalfExtends = Vector3.one;

        private readonly Transform presenterTransform;
        private readonly Transform sensorForward;
        private readonly Animator currentAnimator;

        private readonly bool useRootMotion;

        /// <summary>
        /// Squared reach radius of nextRoadPoint, compared with squared distances so no square root
        /// is needed.
        /// </summary>
        private float destinationThreshold;
        /// <summary>
        /// Ground point under the sensor found by SetAvoidPoint; the target of WalkToAvoidPoint.
        /// </summary>
        private Vector3 avoidPosition;

        /// <summary>
        /// Scratch ray and hit shared by every raycast; they only hold meaningful values right
        /// after a cast.
        /// </summary>
        private Ray ray;
        private RaycastHit hit;
        private readonly IRoadManager roadManager;
        private readonly IPedestrianManager pedestrianManager;


        private RoadPoint nextRoadPoint;

        private State currentState;
        /// <summary>
        /// Remaining wait of TimedTransition before currentState becomes nextState.
        /// </summary>
        private float transitionTime;
        private State nextState;
        /// <summary>
        /// Counts down from stepLength while walking; any non-walking call resets it.
        /// </summary>
        private float stepTimer;
        /// <summary>
        /// Time left to turn to one side before the search switches sides; walking states set it to
        /// 0.5–2 s whenever they stop for an obstacle.
        /// </summary>
        private float searchTime = -1f;
        /// <summary>
        /// Time.time after which the next ground snap may run; MinValue lets the first walking
        /// frame snap at once.
        /// </summary>
        private float nextRaycastOnGroundTime = float.MinValue;

        private static readonly string ForwardAnimationStateName = "Velocity";
        /// <summary>
        /// Shared by all instances; -1 marks it as not yet hashed, and the first constructor fills
        /// it in.
        /// </summary>
        private static int forwardHash = -1;
        private AnimatorHandler animatorHandler;

        /// <summary>
        /// Sets root motion and update mode and zeroes Velocity before AnimatorHandler wraps the
        /// controller, then parks in a 0.1–1 s random wait before the first walk. MoveSpeed starts
        /// at 0 and the road point at null, so nothing moves until the caller sets both.
        /// </summary>
        public PedestrianController(Vector3 sensorHalfExtends, Transform presenterTransform, Transform sensorForward,
            Animator currentAnimator, IRoadManager roadManager, IPedestrianManager pedestrianManager,
            List<PedestrianAnimationSetInfo> animationSetInfoList, bool useRootMotion = false,
            AnimatorUpdateMode updatemode = AnimatorUpdateMode.Normal)
        {
            if (forwardHash == -1)
            {
                forwardHash = Animator.StringToHash(ForwardAnimationStateName);
            }

            this.useRootMotion = useRootMotion;
            this.sensorHalfExtends = sensorHalfExtends;
            this.presenterTransform = presenterTransform;
            this.sensorForward = sensorForward;
            this.currentAnimator = currentAnimator;
            this.roadManager = roadManager;
            this.pedestrianManager = pedestrianManager;
            // With root motion on, the walk animation moves the body and the walk states skip
            // their own Translate.
            currentAnimator.applyRootMotion = useRootMotion;
            currentAnimator.updateMode = updatemode;
            currentAnimator.SetFloat(forwardHash, 0f);
            animatorHandler = new AnimatorHandler(currentAnimator, animationSetInfoList);
            SetTimedTransition(State.WalkToNextPoint, UnityEngine.Random.Range(raycastOnGroundDelay, 1.0f));
        }

        /// <summary>
        /// Setting null keeps the previous threshold, and WalkToNextPoint then stands still until a
        /// point is set. Example: ReachRadius 0.5 gives a threshold of 0.25, so arrival means being
        /// within 0.5 m.
        /// </summary>
        public RoadPoint NextRoadPoint
        {
            get { return nextRoadPoint; }
            set
            {
                nextRoadPoint = value;
                if (value != null)
                {
                    destinationThreshold = value.ReachRadius * value.ReachRadius;
                }
            }
        }

        /// <summary>
        /// Units per second used by Translate, and the target value of Velocity.
        /// </summary>
        public float MoveSpeed { get; set; }

        /// <summary>
        /// Call once per frame: the state step runs before the clip-change check, and both read
        /// Unity's frame time themselves.
        /// </summary>
        public void UpdateProcess()
        {
            HandleStateMachine();
            animatorHandler.DoUpdate();
        }

        /// <summary>
        /// Reports a footstep only while walking toward a road or avoid point with a road point
        /// set. The check comes before the decrement: with deltaTime 0.25 the timer goes 0.6, 0.35,
        /// 0.1, -0.15, and the fourth call reports, so steps are 1 s apart. The field starts at 0,
        /// so a walking call before any reset reports at once.
        /// </summary>
        public bool UpdateStepTimer(float deltaTime, out Vector3 stepPosition)
        {
            // && binds tighter than ||, so either not walking or having no road point resets the
            // timer.
            if (currentState != State.WalkToNextPoint && currentState != State.WalkToAvoidPoint ||
                nextRoadPoint == null)
            {
                stepTimer = stepLength;
                stepPosition = Vector3.zero;
                return false;
            }

            if (stepTimer <= 0)
            {
                stepTimer = stepLength;
                stepPosition = presenterTransform.position;
                return true;
            }
            else
            {
                stepTimer -= deltaTime;
                stepPosition = Vector3.zero;
                return false;
            }
        }

        /// <summary>
        /// After this UpdateProcess must not be called, because the handler is set to null.
        /// </summary>
        public void Deinit()
        {
            animatorHandler.Deinit();
            animatorHandler = null;
        }

        /// <summary>
        /// Runs exactly one state step per call; a step that assigns currentState only takes effect
        /// on the next call, so each switch costs a frame.
        /// </summary>
        private void HandleStateMachine()
        {
            switch (currentState)
            {
                default:
                {
                    break;
                }
                case State.TimedTransition:
                {
                    TimedTransition();
                    break;
                }
                case State.WalkToNextPoint:
                {
                    WalkToNextPoint();
                    break;
                }
                case State.WalkToAvoidPoint:
                {
                    WalkToAvoidPoint();
                    break;
                }
                case State.SearchAvoidPointRight:
                {
                    SearchAvoidPointRight();
                    break;
                }
                case State.SearchAvoidPointLeft:
                {
                    SearchAvoidPointLeft();
                    break;
                }
                case State.SetNewNextPoint:
                {
                    SetNewNextPoint();
                    break;
                }
                case State.SetAvoidPoint:
                {
                    SetAvoidPoint();
                    break;
                }
                case State.Inactive:
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Casts along the sensor's local down axis onto the ground layers. A hit becomes
        /// avoidPosition after a 0–0.2 s pause. A miss goes back to turning right without renewing
        /// searchTime.
        /// </summary>
        private void SetAvoidPoint()
        {
            ray.origin = sensorForward.position;
            ray.direction = -sensorForward.up;
            currentAnimator.SetFloat(forwardHash, 0);

            if (Physics.Raycast(ray, out hit, avoidRayLength, pedestrianManager.GroundLayerMask, QueryTriggerInteraction.Ignore))
            {
                avoidPosition = hit.point;
                SetTimedTransition(State.WalkToAvoidPoint, UnityEngine.Random.Range(0, 0.2f));
            }
            else
            {
                currentState = State.SearchAvoidPointRight;
            }
        }

        /// <summary>
        /// Only WalkToNextPoint enters this state, and only after checking nextRoadPoint for null.
        /// The int Random.Range excludes its upper bound, so any linked index can be picked. The
        /// threshold is refreshed here because the field is assigned directly rather than through
        /// the property.
        /// </summary>
        private void SetNewNextPoint()
        {
            if (nextRoadPoint.LinkedPointIndexes.Count > 0)
            {
                var index = nextRoadPoint.LinkedPointIndexes[UnityEngine.Random.Range(0, nextRoadPoint.LinkedPointIndexes.Count)];
                nextRoadPoint = roadManager.GetRoadPoint(index, RoadMapType.Pedestrian);
                destinationThreshold = nextRoadPoint.ReachRadius * nextRoadPoint.ReachRadius;
                currentState = State.WalkToNextPoint;
            }
            else
            {
                // A point with no links ends the walk: Velocity goes to 0 and the state becomes
                // Inactive.
                currentAnimator.SetFloat(forwardHash, 0);
                currentState = State.Inactive;
            }
        }

        /// <summary>
        /// Turns in place to the left. The Vector2 becomes (-0.2, 0, 0) and its y is 0, so the
        /// angle is atan2(-0.2, 0) = -π/2 times Lerp(180, 360, 0) = 180, about -282.7 degrees per
        /// second, or about -5.65 degrees a frame at deltaTime 0.02.
        /// </summary>
        private void SearchAvoidPointLeft()
        {
            currentAnimator.SetFloat(forwardHash, 0);
            float dt = Time.deltaTime;
            Vector3 localAvoidPosition = new Vector2(-0.2f, 0);
            float angle = Mathf.Atan2(localAvoidPosition.x, localAvoidPosition.y) * Mathf.Lerp(180, 360, localAvoidPosition.y) * Time.deltaTime;
            presenterTransform.Rotate(0f, angle, 0f);

            // As soon as the sensor box is clear it tries to place an avoid point on the ground
            // there.
            if (!CheckCollision())
            {
                currentState = State.SetAvoidPoint;
                return;
            }

            // When the turning budget runs out, it picks a new 0.5–2 s budget and, after a 5 s
            // pause, turns right instead.
            searchTime -= dt;
            if (searchTime < 0)
            {
                searchTime = UnityEngine.Random.Range(0.5f, 2f);
                SetTimedTransition(State.SearchAvoidPointRight, 5.0f);
            }
        }

        /// <summary>
        /// Mirror of the left search with +π/2, about 282.7 degrees per second clockwise. When
        /// searchTime runs out, it pauses 0.1–1 s and switches to the left search.
        /// </summary>
        private void SearchAvoidPointRight()
        {
            currentAnimator.SetFloat(forwardHash, 0);
            float dt = Time.deltaTime;
            Vector3 localAvoidPosition = new Vector2(0.2f, 0);
            float angle = Mathf.Atan2(localAvoidPosition.x, localAvoidPosition.y) * Mathf.Lerp(180, 360, localAvoidPosition.y) * Time.deltaTime;
            presenterTransform.Rotate(0f, angle, 0f);
            
            if (!CheckCollision())
            {
                currentState = State.SetAvoidPoint;
                return;
            }

            searchTime -= dt;
            if (searchTime < 0)
            {
                searchTime = UnityEngine.Random.Range(0.5f, 2f);
                SetTimedTransition(State.SearchAvoidPointLeft, UnityEngine.Random.Range(raycastOnGroundDelay, 1.0f));
            }
        }

        /// <summary>
        /// Same steering as WalkToNextPoint but toward avoidPosition.
        /// </summary>
        private void WalkToAvoidPoint()
        {
            // An obstacle here restarts the search on the left side after 0.5 s, with a fresh
            // 0.5–2 s budget.
            if (CheckCollision())
            {
                searchTime = UnityEngine.Random.Range(0.5f, 2f);
                currentAnimator.SetFloat(forwardHash, 0);
                SetTimedTransition(State.SearchAvoidPointLeft, 0.5f);
                return;
            }

            Vector3 distanceVector = avoidPosition - presenterTransform.position;
            // Arrival within sqrt(0.05) ≈ 0.22 m returns to walking toward the road point after
            // 0.5 s.
            if (distanceVector.sqrMagnitude < 0.05f)
            {
                currentAnimator.SetFloat(forwardHash, 0);
                SetTimedTransition(State.WalkToNextPoint, 0.5f);
                return;
            }

            Vector3 localDistance = presenterTransform.InverseTransformDirection(distanceVector);
            float angle = Mathf.Atan2(localDistance.x, localDistance.z) *
                          Mathf.Lerp(180, 360, localDistance.z) * Time.deltaTime;
            presenterTransform.Rotate(0f, angle, 0f);

            if (!useRootMotion)
            {
                presenterTransform.Translate(localDistance.normalized * MoveSpeed * Time.deltaTime);
            }

            if (Time.time > nextRaycastOnGroundTime)
            {
                nextRaycastOnGroundTime = Time.time + raycastOnGroundDelay;
                ray.origin = presenterTransform.position + Vector3.up;
                ray.direction = Vector3.down;
                if (Physics.Raycast(ray, out hit, groundRayLength, pedestrianManager.GroundLayerMask, QueryTriggerInteraction.Ignore))
                {
                    presenterTransform.position = hit.point;
                }
            }

            currentAnimator.SetFloat(forwardHash, MoveSpeed, raycastOnGroundDelay, Time.deltaTime);
        }

        /// <summary>
        /// Main walking step. It checks for obstacles, then for arrival, then turns, moves, snaps
        /// to the ground and updates Velocity, in that order.
        /// </summary>
        private void WalkToNextPoint()
        {
            // Without a road point it stands still and stays in this state, so setting
            // NextRoadPoint later resumes walking.
            if (nextRoadPoint == null)
            {
                currentAnimator.SetFloat(forwardHash, 0);
                return;
            }

            // Stops and waits 2–5 s before turning right to look for a way around.
            if (CheckCollision())
            {
                searchTime = UnityEngine.Random.Range(0.5f, 2f);
                currentAnimator.SetFloat(forwardHash, 0);
                SetTimedTransition(State.SearchAvoidPointRight, UnityEngine.Random.Range(2f, 5f));
                return;
            }

            Vector3 distanceVector = nextRoadPoint.Point - presenterTransform.position;
            if (distanceVector.sqrMagnitude < destinationThreshold)
            {
                currentState = State.SetNewNextPoint;
                return;
            }

            // Direction in the pedestrian's own axes: x points right and z points forward.
            Vector3 localDistance = presenterTransform.InverseTransformDirection(distanceVector);

            // Turn rate in degrees: atan2(x, z) in radians times a factor that Lerp clamps to 180
            // when z ≤ 0 and to 360 when z ≥ 1. Example: a target 1 m right and 0 m ahead gives
            // π/2 × 180 ≈ 282.7, about 5.65 degrees at deltaTime 0.02.
            float angle = Mathf.Atan2(localDistance.x, localDistance.z) *
                          Mathf.Lerp(180, 360, localDistance.z) * Time.deltaTime;
            presenterTransform.Rotate(0f, angle, 0f);

            if (!useRootMotion)
            {
                // Translate defaults to local space, which matches localDistance, so the step
                // heads at the target whatever the current facing.
                presenterTransform.Translate(localDistance.normalized * MoveSpeed * Time.deltaTime);
            }

            // Ground snapping runs at most once per 0.1 s. A hit puts the pivot on the ground; a
            // miss leaves the height as it is.
            if (Time.time > nextRaycastOnGroundTime)
            {
                nextRaycastOnGroundTime = Time.time + raycastOnGroundDelay;
                ray.origin = presenterTransform.position + Vector3.up;
                ray.direction = Vector3.down;
                if (Physics.Raycast(ray, out hit, groundRayLength, pedestrianManager.GroundLayerMask, QueryTriggerInteraction.Ignore))
                {
                    presenterTransform.position = hit.point;
                }
            }

            // Damped over 0.1 s toward MoveSpeed, so Velocity ramps instead of jumping.
            currentAnimator.SetFloat(forwardHash, MoveSpeed, raycastOnGroundDelay, Time.deltaTime);
        }

        /// <summary>
        /// True when any non-trigger collider on the obstacle layers overlaps a box at the sensor,
        /// sized by sensorHalfExtends and turned with the sensor.
        /// </summary>
        private bool CheckCollision()
        {
            return Physics.CheckBox(sensorForward.position, sensorHalfExtends,
                sensorForward.rotation, pedestrianManager.ObstacleLayerMask, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// While parked in TimedTransition, the pedestrian neither moves, turns nor checks for
        /// obstacles.
        /// </summary>
        private void SetTimedTransition(State next, float time)
        {
            nextState = next;
            transitionTime = time;
            currentState = State.TimedTransition;
        }

        /// <summary>
        /// The switch happens on the frame the timer reaches zero, and the target state first runs
        /// on the next frame.
        /// </summary>
        private void TimedTransition()
        {
            transitionTime -= Time.deltaTime;
            if (transitionTime <= 0f)
            {
                currentState = nextState;
            }
        }

        /// <summary>
        /// Wraps the animator's controller in an AnimatorOverrideController so idle and walk clips
        /// can be set per pedestrian. With one set, its clips are applied once at construction.
        /// With several, a random set is applied on the first update and then every 10–30 s. With
        /// none, the controller keeps its own clips.
        /// </summary>
        internal class AnimatorHandler
        {
            private const float minAnimChangeTime = 10;
            private const float maxAnimChangeTime = 30;

            /// <summary>
            /// Two slot pairs written alternately: each change writes the pair not written last
            /// time and fires the Switch trigger.
            /// </summary>
            private const string idleName1 = "Idle1";
            private const string idleName2 = "Idle2";
            private const string walkName1 = "Walk1";
            private const string walkName2 = "Walk2";
            private const string switchTrigger = "Switch";

            private readonly Animator animator;
            private readonly RuntimeAnimatorController originalController;
            private readonly AnimatorOverrideController overrideController;
            private readonly int switchHash;
            private readonly bool needHandle;
            private readonly List<PedestrianAnimationSetInfo> animSet;

            /// <summary>
            /// Starts false, so the first override writes Idle2 and Walk2.
            /// </summary>
            private bool isFirstSet;
            /// <summary>
            /// Starts at 0, so with several sets the first DoUpdate applies one at once.
            /// </summary>
            private float nextAnimChangeTime;
            private int currentSetIndex;
            /// <summary>
            /// Set indexes that DoUpdate picks from; filled only when there is more than one set.
            /// </summary>
            private readonly List<int> indexes = new List<int>();

            public AnimatorHandler(Animator animator, List<PedestrianAnimationSetInfo> animationsSet)
            {
                this.animator = animator;
                switchHash = Animator.StringToHash(switchTrigger);
                originalController = animator.runtimeAnimatorController;
                // Built from the current controller and installed in its place; originalController
                // keeps the old one for Deinit.
                overrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
                animator.runtimeAnimatorController = overrideController;
                animSet = animationsSet;
                needHandle = animationsSet.Count > 1;

                if (animSet.Count == 1)
                {
                    OverrideAnimations(0);
                }

                if (needHandle)
                {
                    for (int i = 0; i < animSet.Count; i++)
                    {
                        indexes.Add(i);
                    }
                }
            }

            public void DoUpdate()
            {
                if (!needHandle)
                {
                    return;
                }

                if (Time.time >= nextAnimChangeTime)
                {
                    // The float Random.Range includes both ends, so the next change comes 10 to 30
                    // s later.
                    nextAnimChangeTime = Time.time + UnityEngine.Random.Range(minAnimChangeTime, maxAnimChangeTime);
                    OverrideAnimations(indexes[UnityEngine.Random.Range(0, indexes.Count)]);
                }
            }

            public void Deinit()
            {
                animator.runtimeAnimatorController = originalController;
            }

            /// <summary>
            /// Writes the set's clips into the slot pair for this turn, fires Switch and flips the
            /// pair. It then takes the chosen index out of the candidates and adds the previously
            /// current index back.
            /// </summary>
            private void OverrideAnimations(int index)
            {
                overrideController[isFirstSet ? idleName1 : idleName2] = animSet[index].IdleClip;
                overrideController[isFirstSet ? walkName1 : walkName2] = animSet[index].WalkClip;
                animator.SetTrigger(switchHash);
                isFirstSet = !isFirstSet;
                indexes.Remove(index);
                indexes.Add(currentSetIndex);
                currentSetIndex = index;
            }
        }
    }
}
