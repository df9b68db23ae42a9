/*
 * Runs the in-mission toolbar. It shows or hides buttons, the target mark and the quest timer when
 * asked, and passes menu, map, gem and level-up clicks to the canvas manager. Each frame it
 * advances three things: the swipe weapon selector, queued floating messages and reward fly-to
 * animations. A press on the weapon selector is stored on pointer-down, read again every frame
 * while held, and cleared on pointer-up or Close. Messages and reward images are taken from the
 * pool manager and handed back to it when done; PostResolved caches the selector layout that the
 * scroll math divides by.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.CommonGameUI.UIBlood;
using Brarorix.Top.Mission.CommonGameUI.GameMessage;
using Brarorix.Top.Mission.SkillUIPanel;
using Brarorix.Top.Mission.WeaponSelector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CommonGameUI
{
    public class CommonGameView : BaseView, ICommonGameView
    {
        /// <summary>
        /// Screen distance in pixels the pointer must travel from its press point, on top of the
        /// event system's dragging flag, before a press counts as a drag.
        /// </summary>
        private const int MinDistanceToDrag = 10;

        [SerializeField] private Text healCountText;
        [SerializeField] private GameObject repairButton;
        [SerializeField] private GameObject armorButton;
        [SerializeField] private GameObject healButton;
        [SerializeField] private GameObject currentWeaponImage;
        [SerializeField] private RectTransform scrollableSelector;
        [SerializeField] private HorizontalLayoutGroup scrollableSelectorLayoutGroup;
        /// <summary>
        /// Strip of selector images; the middle one, index Length / 2, stands for the current
        /// weapon and the others fade step by step towards the ends.
        /// </summary>
        [SerializeField] private Image[] selectorImages;
        [SerializeField] private Text markDistanceText;
        [SerializeField] private GameObject markObject;
        [SerializeField] private RectTransform markRect;
        [SerializeField] private GameObject levelUpButton;
        [SerializeField] private Button freeGemsButton;
        [SerializeField] private BloodEmitter bloodEmitter;
        [SerializeField] private RectTransform changeWeaponButtonTransform;
        [SerializeField] private RectTransform mapPanelTransform;
        [SerializeField] private Image rewardVisualizationImagePrefab;
        [SerializeField] private AnimationCurve rewardVisualizationAnimationCurve;

        [Header("InGameMessage")] [SerializeField]
        private GameObject inGameMessagePrefab;

        [SerializeField] private Transform inGameMessageParent;
        [SerializeField] private RectTransform inGameMessageStartPosition;
        /// <summary>
        /// Searched by message type when a message is created; the first entry with a matching type
        /// supplies the text color.
        /// </summary>
        [SerializeField] private List<MessagePreset> messagePresets = new List<MessagePreset>();
        /// <summary>
        /// Most messages kept visible at once; above this, one is dropped per frame.
        /// </summary>
        [SerializeField] private int maxMessageCount = 4;
        /// <summary>
        /// Minimum seconds between two messages leaving the queue, so they appear one after another
        /// instead of all at once.
        /// </summary>
        [SerializeField] private float startedShowTime = 0.8f;
        /// <summary>
        /// Seconds a shown message lives before it is handed back to the pool.
        /// </summary>
        [SerializeField] private float messageLifeTime = 1.0f;

        [Header("QuestTimer")] [SerializeField]
        private GameObject questTimerParent;
        [SerializeField] private Text questTimerLabel;

        /// <summary>
        /// When set, Update never moves the strip and releasing the press always opens the full
        /// weapon selector.
        /// </summary>
        [Header("Other")] [SerializeField] private bool blockScrollableWeaponSelector;

        [Inject] private ICommonGameUIController controller;
        [Inject] private ICanvasManager canvasManager;
        [Inject] private IWeaponSelectorView weaponSelectorView;
        [Inject] private IPoolManager poolManager;
        [Inject] private ISkillView skillShopView;
        [Inject] private ISoundManager soundManager;

        private Vector2 startSelectorPos;
        private float selectorItemWidth;
        private float selectorSpacing;
        private int centerImageIndex;
        private float alphaPart;
        /// <summary>
        /// Press being tracked; non-null from an accepted pointer-down until pointer-up or Close,
        /// and the only thing that lets Update move the strip.
        /// </summary>
        private PointerEventData downEventData;
        /// <summary>
        /// Set once the press first counts as a drag; a release without it is treated as a tap.
        /// </summary>
        private bool wasDrag;
        /// <summary>
        /// Signed count of weapon switches already made during this press; each one takes one item
        /// distance off the scroll value so the strip recenters.
        /// </summary>
        private int switchCount;
        private bool spritesUpdated;

        /// <summary>
        /// Both start at -1, which no real timer value matches, so the first SetQuestTimer call
        /// always writes the label.
        /// </summary>
        private int lastQuestTimerMinutes = -1;
        private int lastQuestTimerSeconds = -1;

        /// <summary>
        /// Created messages wait here hidden; inGameMessages holds the visible ones in the order
        /// they were shown.
        /// </summary>
        private Queue<InGameMessage> messageQueue = new Queue<InGameMessage>(10);
        private List<InGameMessage> inGameMessages = new List<InGameMessage>(10);
        private float lastMessageShowedTime = 0.0f;
        /// <summary>
        /// Pending reward animations; only the first one is advanced each frame, so they play one
        /// after another.
        /// </summary>
        private List<RewardVisualization> rewardVisualizations = new List<RewardVisualization>();

        /// <summary>
        /// Caches the strip's resting position, item width, spacing and center index. With 5 images
        /// the center index is 2 and alphaPart is 1 / 2 = 0.5, so alpha drops by 0.5 per step away
        /// from the middle.
        /// </summary>
        public override void PostResolved()
        {
            base.PostResolved();
            startSelectorPos = scrollableSelector.anchoredPosition;
            selectorItemWidth = selectorImages[0].rectTransform.rect.width;
            selectorSpacing = scrollableSelectorLayoutGroup.spacing;
            centerImageIndex = selectorImages.Length / 2;
            alphaPart = 1.0f / centerImageIndex;
        }
        
        /// <summary>
        /// Clears any press in progress and hides the strip so the view reopens in its resting
        /// state, then clears all blood splashes.
        /// </summary>
        public override void Close()
        {
            base.Close();
            DeInitScrollableSelector();
            bloodEmitter.Stop();
        }

        public override IUIController GetCurrentController()
        {
            return controller;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Toolbar;
        }

        /// <summary>
        /// Writes sprites by index, so the array must be no longer than selectorImages; a shorter
        /// one leaves the remaining images as they were.
        /// </summary>
        public void SetSelectorSprites(Sprite[] sprites)
        {
            for (int i = 0; i < sprites.Length; ++i)
            {
                selectorImages[i].sprite = sprites[i];
            }
        }

        public int GetSelectorItemsCount()
        {
            return selectorImages.Length;
        }

        public void OnPause()
        {
            canvasManager.OpenGlobalView(GlobalView.Menu);
        }

        public void SetHealCount(string text)
        {
            healCountText.text = text;
        }

        public void OnLevelUp()
        {
            canvasManager.OpenGlobalView(GlobalView.Menu);
            skillShopView.Open();
        }

        public void FreeGemsClick()
        {
            canvasManager.OpenGlobalView(GlobalView.IAPCredits);
        }

        public void SetRepairVisible(bool visible)
        {
            repairButton.SetActive(visible);
        }

        public void SetArmorVisible(bool visible)
        {
            armorButton.SetActive(visible);
        }

        public void SetHealVisible(bool visible)
        {
            healButton.SetActive(visible);
        }

        public void SetMarkDistanceText(string text)
        {
            if (markDistanceText != null)
                markDistanceText.text = text;
        }

        /// <summary>
        /// Checks markRect but moves markObject; without markRect an error is logged and the mark
        /// is left as it was. The given position is assigned directly as transform.position.
        /// </summary>
        public void SetMarkPosition(Vector3 screenPos)
        {
            if (markRect == null)
            {
                Debug.LogError("UI Target mark area is not set. Configure CommonGameView.MarkRect");
                return;
            }

            markObject.SetActive(true);
            markObject.transform.position = screenPos;
        }

        public void ClearMark()
        {
            markObject.SetActive(false);
        }

        /// <summary>
        /// Calls SetActive only when the active state in the hierarchy differs from the request,
        /// avoiding a redundant call every time this is asked.
        /// </summary>
        public void ShowQuestTimer(bool show)
        {
            if (questTimerParent.activeInHierarchy != show)
                questTimerParent.SetActive(show);
        }

        /// <summary>
        /// Negative time is clamped to zero. Only the minutes and seconds parts of the span are
        /// shown, so hours drop out: 3725 s is 1 h 2 min 5 s and shows 02:05. The label is
        /// rewritten only when the shown value changes; 65.9 s and then 65.2 s both give 01:05, so
        /// the second call writes nothing.
        /// </summary>
        public void SetQuestTimer(float seconds)
        {
            var span = System.TimeSpan.FromSeconds(Mathf.Clamp(seconds, 0.0f, float.MaxValue));
            var minutes = span.Minutes;
            var secs = span.Seconds;
            if (minutes != lastQuestTimerMinutes || secs != lastQuestTimerSeconds)
            {
                lastQuestTimerMinutes = minutes;
                lastQuestTimerSeconds = secs;
                questTimerLabel.text = $"{lastQuestTimerMinutes:00}:{lastQuestTimerSeconds:00}";
            }
        }

        /// <summary>
        /// Takes a pooled image, parents it under this view and queues an animation from
        /// fromTransform to a target: weapon rewards fly to the change-weapon button with a weapon
        /// sound, others to the map panel with a click sound.
        /// </summary>
        public void RewardVisualize(Sprite image, RectTransform fromTransform, bool isWeaponReward)
        {
            var visualGraphics = poolManager.GetFromPool(rewardVisualizationImagePrefab);
            visualGraphics.transform.SetParent(transform);
            var vis = new RewardVisualization(visualGraphics, rewardVisualizationAnimationCurve, soundManager, isWeaponReward ? "Weapon/ChooseGun" : "UI/ButtonClick");
            vis.Start(image, fromTransform,
                isWeaponReward ? changeWeaponButtonTransform : mapPanelTransform);
            rewardVisualizations.Add(vis);
        }
        
        public void MapClick()
        {
            canvasManager.OpenGlobalView(GlobalView.Map);
        }
        
        private void Update()
        {
            UpdateScrollableWeaponSelector();
            UpdateInGameMessages();
            RewardVisualizationsUpdate();
        }

        /// <summary>
        /// Advances only the head of the list. When it finishes, its image returns to the pool and
        /// the next animation starts on the following frame; later images wait where their Start
        /// call placed them.
        /// </summary>
        private void RewardVisualizationsUpdate()
        {
            if (rewardVisualizations.Count <= 0)
                return;
            
            var target = rewardVisualizations[0];
            target.ProceedUpdate();

            if (!target.IsProceed())
            {
                poolManager.ReturnToPool(target.GetImageObject());
                rewardVisualizations.Remove(target);
            }
        }

        /// <summary>
        /// On the first frame the press counts as a drag, the strip replaces the current weapon
        /// image and the controller is asked to repaint it. At most one switch happens per frame.
        /// With items 100 wide and spacing 20 the distance is 120: a finger 70 to the right exceeds
        /// 60, so switchCount becomes 1, the controller switches and the scroll becomes 70 - 120 =
        /// -50, recentering on the new weapon. A swipe of 300 needs two frames: 300 to 180 to 60,
        /// which no longer exceeds 60.
        /// </summary>
        private void UpdateScrollableWeaponSelector()
        {
            if (downEventData == null || blockScrollableWeaponSelector)
                return;

            if (!wasDrag && IsDrag(downEventData))
            {
                wasDrag = true;
                scrollableSelector.gameObject.SetActive(true);
                currentWeaponImage.SetActive(false);
                controller.RepaintScrollableSelector();
            }

            float scrollValue = GetScrollValue();
            if (IsEnoughScrollForSwitchWeapon(scrollValue))
            {
                Switchweapon(scrollValue);
                scrollValue = GetScrollValue();
            }

            ControllSelectorImagesAlpha(scrollValue);
            scrollableSelector.anchoredPosition = startSelectorPos + Vector2.right * scrollValue;
        }

        /// <summary>
        /// Horizontal offset of the pointer from its press point, minus the distance already used
        /// up by switches during this press.
        /// </summary>
        private float GetScrollValue()
        {
            return downEventData.position.x - downEventData.pressPosition.x -
                   switchCount * DistanceBetweenSelectorItems;
        }

        private float DistanceBetweenSelectorItems 
        {
            get
            {
                return selectorItemWidth + selectorSpacing;
            }
        }

        /// <summary>
        /// True once the strip has moved more than half an item either way, for example more than
        /// 60 when the item distance is 120.
        /// </summary>
        private bool IsEnoughScrollForSwitchWeapon(float scrollValue)
        {
            return Mathf.Abs(scrollValue) > DistanceBetweenSelectorItems / 2;
        }

        /// <summary>
        /// Repeats the threshold check; the sign of the scroll adds +1 or -1 to switchCount, and a
        /// positive scroll is passed to the controller as true.
        /// </summary>
        private void Switchweapon(float scrollValue)
        {
            if (IsEnoughScrollForSwitchWeapon(scrollValue))
            {
                switchCount += (int) Mathf.Sign(scrollValue);
                controller.ScrollableSelectorSwitch(scrollValue > 0);
            }
        }

        /// <summary>
        /// Base alpha falls from 1 at the center by alphaPart per step. The scroll then raises
        /// images on the side moving towards the center and lowers the center and the other side,
        /// by the fraction of an item scrolled times alphaPart. With 5 images, alphaPart 0.5,
        /// distance 120 and scroll +60 the change is 0.25: index 1 goes 0.5 to 0.75, the center 1
        /// to 0.75, index 3 0.5 to 0.25, index 0 0 to 0.25 and index 4 0 to -0.25.
        /// </summary>
        private void ControllSelectorImagesAlpha(float scrollValue)
        {
            for (int i = 0; i < selectorImages.Length; ++i)
            {
                float calculatedAlpha = 1.0f - alphaPart * Mathf.Abs(centerImageIndex - i);
                var sign = scrollValue > 0 && i < centerImageIndex || scrollValue < 0 && i > centerImageIndex ? 1 : -1;
                calculatedAlpha += sign * Mathf.Abs(scrollValue) / DistanceBetweenSelectorItems * alphaPart;
                var currColor = selectorImages[i].color;
                currColor.a = calculatedAlpha;
                selectorImages[i].color = currColor;
            }
        }

        /// <summary>
        /// Ignores events that are not pointer events, a second press while one is tracked, and
        /// presses the controller does not allow. The stored object is read again every frame by
        /// Update, so the strip follows whatever position it holds then.
        /// </summary>
        public void WeaponSelectorPointerDown(BaseEventData eventData)
        {
            var data = eventData as PointerEventData;
            if (data == null || downEventData != null || controller.CanOpenWeaponSelectors() == false)
                return;
            downEventData = data;
        }

        /// <summary>
        /// Only the release of the tracked pointer ends the press. A tap, or any release while
        /// scrolling is blocked, opens the full weapon selector; the selector state is reset either
        /// way.
        /// </summary>
        public void WeaponSelectorPointerUp(BaseEventData eventData)
        {
            var data = eventData as PointerEventData;
            if (data == null
                || downEventData == null
                || data.pointerId != downEventData.pointerId)
                return;

            if (wasDrag == false || blockScrollableWeaponSelector)
                weaponSelectorView.Open();
            DeInitScrollableSelector();
        }

        /// <summary>
        /// Takes a pooled message, keeps it hidden, parents it without keeping its world position,
        /// resets its scale and colors it by type before queueing it; UpdateInGameMessages shows it
        /// later.
        /// </summary>
        public void CreateInGameMessage(string msg, MessageType messageType, Sprite icon)
        {
            var messageInstance = poolManager.GetFromPool(inGameMessagePrefab).GetComponent<InGameMessage>();
            messageInstance.gameObject.SetActive(false);
            messageInstance.transform.SetParent(inGameMessageParent, false);
            messageInstance.transform.localScale = Vector3.one;
            var preset = GetMesssagePreset(messageType);
            messageInstance.Setup(msg, preset.PresetColor, icon);
            messageQueue.Enqueue(messageInstance);
        }

        public void ShowLevelUpButton(bool show)
        {
            levelUpButton.SetActive(show);
        }

        public void ToggleFreeGemsButton(bool status)
        {
            freeGemsButton.gameObject.SetActive(status);
        }

        public void EmitUIBlood()
        {
            bloodEmitter.Emit();
        }

        /// <summary>
        /// Resets every piece of press state and puts the strip back at its resting position,
        /// hidden behind the current weapon image again.
        /// </summary>
        private void DeInitScrollableSelector()
        {
            downEventData = null;
            wasDrag = false;
            switchCount = 0;
            scrollableSelector.anchoredPosition = startSelectorPos;
            scrollableSelector.gameObject.SetActive(false);
            currentWeaponImage.SetActive(true);
        }

        /// <summary>
        /// Needs both the event system's dragging flag and more than 10 pixels from the press
        /// point.
        /// </summary>
        private bool IsDrag(PointerEventData eventData)
        {
            return eventData.dragging &&
                   Vector3.Distance(eventData.pressPosition, eventData.position) > MinDistanceToDrag;
        }

        /// <summary>
        /// With the last message shown at 5.0 s and startedShowTime 0.8, the next one may show only
        /// after 5.8 s.
        /// </summary>
        private bool InGameMessageFree()
        {
            return Time.time > lastMessageShowedTime + startedShowTime;
        }

        /// <summary>
        /// Does nothing, neither showing nor aging messages, while the start anchor is inactive in
        /// the hierarchy. At most one queued message is shown per frame, placed at the start
        /// anchor.
        /// </summary>
        private void UpdateInGameMessages()
        {
            if (!inGameMessageStartPosition.gameObject.activeInHierarchy)
                return;
            
            if (InGameMessageFree() && messageQueue.Count > 0)
            {
                var newMessage = messageQueue.Dequeue();
                newMessage.messageRoot.anchoredPosition = inGameMessageStartPosition.anchoredPosition;
                newMessage.gameObject.SetActive(true);
                inGameMessages.Add(newMessage);
                lastMessageShowedTime = Time.time;
            }

            // The loop runs backwards so removing an expired message does not skip the one after
            // it.
            var chekingDelta = Time.deltaTime;
            for (var i = inGameMessages.Count - 1; i >= 0; i -= 1)
            {
                var message = inGameMessages[i];
                message.UpdateProcess(chekingDelta);
                if (message.CurrentLifeTime > messageLifeTime)
                {
                    inGameMessages.Remove(message);
                    poolManager.ReturnToPool(message.gameObject);
                }
            }

            // Trims one message per frame when over the cap, taking the entry at the end of the
            // list, which is the one shown most recently.
            if (inGameMessages.Count > maxMessageCount)
            {
                var lastAvaliable = inGameMessages[inGameMessages.Count - 1];
                inGameMessages.Remove(lastAvaliable);
                poolManager.ReturnToPool(lastAvaliable.gameObject);
            }
        }

        /// <summary>
        /// Linear search; a type with no preset falls back to white text.
        /// </summary>
        private MessagePreset GetMesssagePreset(MessageType t)
        {
            for (int i = 0; i < messagePresets.Count; i++)
            {
                if (messagePresets[i].PresetType == t)
                {
                    return messagePresets[i];
                }
            }

            return new MessagePreset {PresetColor = Color.white, PresetType = MessageType.Undefined};
        }

        /// <summary>
        /// Serializable so the preset list can be filled in the inspector.
        /// </summary>
        [System.Serializable]
        struct MessagePreset
        {
            public MessageType PresetType;
            public Color PresetColor;
        }
    }
}
