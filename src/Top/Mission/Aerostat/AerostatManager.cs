/*
 * Tracks one pooled Ballon per attached object id and lets the player rope-bind one of them. Both
 * dictionaries are keyed from the same status records. FixedUpdate, while bound, makes the bound
 * mover follow the player once they stray past bindDistance. It also draws the rope and breaks it
 * after BindBreakTimeout seconds beyond bindBreakDistance. Camera focus on a registered object
 * offers a Bind button for ButtonTimeout seconds, and input events then bind or unbind. Hits on a
 * balloon id above DamageToBlow ask its mover to blow it.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Aerostat
{
    [Singleton]
    [PostResolveDependency(typeof(IInputManager), typeof(IPlayerManager))]
    [RequireComponent(typeof(LineRenderer))]
    public class AerostatManager : MonoBehaviour, IAerostatManager, IPostResolved
    {
        /// <summary>
        /// Seconds the Bind button stays offered after the last camera focus on a bindable object.
        /// </summary>
        public const float ButtonTimeout = 1;
        public const float BindBreakTimeout = 3;
        /// <summary>
        /// Damage must be strictly greater than this, so a hit of exactly 1 does nothing.
        /// </summary>
        private const int DamageToBlow = 1;

        [SerializeField] private Ballon ballonPrefab;
        [SerializeField] private float bindDistance = 1;
        [SerializeField] private float bindBreakDistance = 10;

        [Inject] private IPoolManager poolManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IInputManager inputManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IDefaultUIController uiController;
        [Inject] private IRuntimeGeneratorID idGenerator;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        /// <summary>
        /// Both dictionaries hold the same AerostatStatus objects, and RegisterAerostat and
        /// RemoveBallon update them together.
        /// </summary>
        private IDictionary<int, AerostatStatus> aerostatsByAttached = new Dictionary<int, AerostatStatus>();
        private IDictionary<int, AerostatStatus> aerostatsByBallon = new Dictionary<int, AerostatStatus>();

        private IAerostatMover bindedMover;
        /// <summary>
        /// A value of -1 means nothing is bound.
        /// </summary>
        private int bindedId = -1;
        private Transform bindedObject;
        private Vector3 bindedLocalPoint;

        /// <summary>
        /// Timestamp of the last camera focus handled, so each focus result is processed only once.
        /// </summary>
        private float lastFocusTime;
        private float lastFocusedObjectTime;
        private int toBindId = -1;

        private AerostatButtonType buttonType;
        private LineRenderer lineRenderer;

        private SimpleDirectedVFXParameters ropeBreakVFXParameters = new SimpleDirectedVFXParameters("Other/RopeBreak");

        private float bindBreakTimer;

        /// <summary>
        /// Hooks input and player death, and hides the rope line until a bind.
        /// </summary>
        public void PostResolved()
        {
            inputManager.SubscribeToInputEvent(InputType.AerostatUnbind, UnbindInput);
            inputManager.SubscribeToInputEvent(InputType.AerostatBind, BindInput);
            playerManager.AddListener<PlayerDieEvent>(OnPlayerDie);
            lineRenderer = GetComponent<LineRenderer>();
            lineRenderer.enabled = false;
        }

        /// <summary>
        /// A known id keeps its balloon and swaps in the new mover. If that id is bound, it is
        /// re-bound silently to refresh the mover and attach point. Otherwise a pooled balloon gets
        /// a fresh id.
        /// </summary>
        public Ballon RegisterAerostat(int attachedToId, IAerostatMover mover)
        {
            Ballon ballon;
            if (aerostatsByAttached.TryGetValue(attachedToId, out var status))
            {
                ballon = status.Ballon;
                status.Mover = mover;
                if (bindedId == attachedToId)
                {
                    Bind(attachedToId, false);
                }
            }
            else
            {
                ballon = poolManager.GetFromPool<Ballon>(ballonPrefab);

                var s = new AerostatStatus
                {
                    ID = idGenerator.GetUniqueID(),
                    Mover = mover,
                    AttahcedObjectId = attachedToId,
                    Ballon = ballon
                };
                // Giving the balloon the status id lets Hit and RemoveBallon map a balloon back to
                // its record.
                ballon.ID = s.ID;
                aerostatsByAttached.Add(attachedToId, s);
                aerostatsByBallon.Add(s.ID, s);
            }

            return ballon;
        }

        /// <summary>
        /// A bound balloon breaks the bind first. An unknown balloon is still blown away and
        /// pooled.
        /// </summary>
        public void RemoveBallon(Ballon ballon)
        {
            if (ballon == null)
            {
                return;
            }

            if (aerostatsByBallon.TryGetValue(ballon.ID, out var status))
            {
                if (bindedId == status.AttahcedObjectId)
                {
                    BreakBind();
                }

                aerostatsByAttached.Remove(status.AttahcedObjectId);
                aerostatsByBallon.Remove(status.ID);
            }

            // The balloon goes back to the pool only after its blow animation, via the callback.
            ballon.BlowAway(() => { poolManager.ReturnToPool(ballon); });
        }

        public bool IsContainsID(int id)
        {
            return aerostatsByBallon.ContainsKey(id);
        }

        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            if (damage > DamageToBlow)
            {
                if (aerostatsByBallon.TryGetValue(ownerID, out var status))
                {
                    status.Mover.BlowBallon(status.AttahcedObjectId);
                }
            }
        }

        /// <summary>
        /// Always reports false.
        /// </summary>
        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return false;
        }

        /// <summary>
        /// If the mover yields no transform, both mover and bound object end up null, so
        /// FixedUpdate treats it as unbound.
        /// </summary>
        private void Bind(int attachedObjectId, bool playFX = true)
        {
            if (aerostatsByAttached.TryGetValue(attachedObjectId, out var status))
            {
                bindedMover = status.Mover;
                bindedMover.GetAttachPoint(attachedObjectId, out bindedObject, out bindedLocalPoint);
                if (bindedObject != null)
                {
                    bindedId = attachedObjectId;
                    var point = BindPoint();
                    var playerY = playerManager.GetPlayerPosition().y;
                    point.y = playerY;
                    
                    lineRenderer.enabled = true;
                    // RegisterAerostat passes false when re-binding, so no sound plays then.
                    if(playFX)
                        soundManager.Play("Attack/Aerostat/ShootRope", playerManager.GetCurrentPlayerPresenter().GetMuzzleTransform().position);
                }
                else
                {
                    bindedMover = null;
                }
            }
        }

        private void OnPlayerDie(PlayerEventParametrs playerEvent)
        {
            BreakBind();
        }

        private void FixedUpdate()
        {
            var currentButton = AerostatButtonType.None;
            if (bindedObject != null && bindedMover != null)
            {
                currentButton = AerostatButtonType.Unbind;

                var playerPos = playerManager.GetPlayerPosition();
                var point = BindPoint();

                var ballonHeight = bindedMover.GetBallonHeight();
                var distance = Vector2.Distance(new Vector2(playerPos.x, playerPos.z), new Vector2(point.x, point.z));
                if (distance > bindDistance)
                {
                    // Example: player at (3, 1, 5) with balloon height 7 sends the aerostat toward
                    // (3, 8, 5).
                    var lPoint = new Vector3(playerPos.x, playerPos.y + ballonHeight, playerPos.z);
                    bindedMover.MoveAerostatToPoint(bindedId, lPoint);
                }

                lineRenderer.SetPosition(0, point);
                lineRenderer.SetPosition(1, playerManager.GetCurrentPlayerPresenter().GetMuzzleTransform().position);

                // At a 0.02 s step, about 150 consecutive steps beyond bindBreakDistance reach 3
                // s. Coming back within range resets the count.
                if (distance > bindBreakDistance)
                {
                    bindBreakTimer += Time.deltaTime;
                }
                else
                {
                    bindBreakTimer = 0;
                }

                if (bindBreakTimer >= BindBreakTimeout)
                {
                    BreakBind();
                }
            }

            var cameraFocus = cameraManager.GetCameraFocus();
            var focusedObjectId = cameraFocus.HittedId;
            // The focus time must be newer than the last one handled, and an id of -1 means
            // nothing was hit.
            if (cameraFocus.Time > lastFocusTime && focusedObjectId != -1)
            {
                lastFocusTime = cameraFocus.Time;
                // The object already bound is not offered for binding.
                if (aerostatsByAttached.ContainsKey(focusedObjectId) && focusedObjectId != bindedId)
                {
                    lastFocusedObjectTime = Time.timeSinceLevelLoad;
                    toBindId = focusedObjectId;
                    currentButton = AerostatButtonType.Bind;
                }
            }

            // The offer lasts ButtonTimeout seconds: a focus at 12.0 keeps Bind shown until 13.0.
            if (Time.timeSinceLevelLoad < lastFocusedObjectTime + ButtonTimeout && toBindId != -1)
            {
                currentButton = AerostatButtonType.Bind;
            }
            else
            {
                toBindId = -1;
            }

            // The UI is only told when the button type changes.
            if (buttonType != currentButton)
            {
                uiController.ToggleAerostatButton(currentButton);
                buttonType = currentButton;
            }
        }

        /// <summary>
        /// Effects play only if an object is bound. The mover is told to stop before the id is
        /// cleared, so it still gets the old id.
        /// </summary>
        private void BreakBind()
        {
            if (bindedObject != null)
            {
                var position = playerManager.GetCurrentPlayerPresenter().GetMuzzleTransform().position;
	            ropeBreakVFXParameters.Set(position, BindPoint() - position);
	            vfxManager.EmitEffect(ropeBreakVFXParameters);
                soundManager.Play("Attack/Aerostat/ShootRope", playerManager.GetCurrentPlayerPresenter().GetMuzzleTransform().position);
            }
            
            bindedMover?.StopFollow(bindedId);
            bindedId = -1;
            bindBreakTimer = 0;
            bindedObject = null;
            bindedMover = null;
            lineRenderer.enabled = false;
            lineRenderer.SetPosition(0, Vector3.zero);
            lineRenderer.SetPosition(1, Vector3.zero);
        }

        private Vector3 BindPoint()
        {
            return bindedObject.TransformPoint(bindedLocalPoint);
        }

        private void UnbindInput(float value)
        {
            // Inputs below 1 are ignored.
            if (value < 1f)
            {
                return;
            }

            if (bindedId == -1)
            {
                return;
            }

            BreakBind();
        }

        private void BindInput(float value)
        {
            if (value < 1f)
            {
                return;
            }

            if (toBindId == -1)
            {
                return;
            }

            // Any current bind is dropped first, so only one object is bound at a time.
            UnbindInput(1f);
            Bind(toBindId, true);
            toBindId = -1;
        }

        private class AerostatStatus
        {
            public int ID;
            public IAerostatMover Mover;
            public int AttahcedObjectId;
            public Ballon Ballon;
        }
    }
}
