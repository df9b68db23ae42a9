/*
 * Play-mode tests that drive the whole game through its menu, popups, panels, pool, input,
 * mannequin preview, shop scroll and item catalogues, with services and views fetched with Bean.
 * StartGame gives a first start, on which the privacy policy is still up. StartMenu restarts with
 * the policy already accepted and declines the offer popup, which leaves a focused menu. Saved
 * preferences carry across Restart within a test. A quit that a test requests is dealt with in
 * TearDown after each test.
 */
using System.Collections;
using System.Linq;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Input.AdditionalComponents;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.PrivacyPolicy;
using Brarorix.Top.Common.SelectingScroll;
using Brarorix.Top.Common.UICamera;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.DailyTasksUIPanel;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Common
{
    public class MenuJobTests : GameTest
    {
        /// <summary>Counts how often the object it sits on is deactivated.</summary>
        private class DisableCounter : MonoBehaviour
        {
            public int Count;
            private void OnDisable() => Count++;
        }

        /// <summary>Counts the pool's Init and DeInit calls on the copy it sits on.</summary>
        private class InitCounter : MonoBehaviour, IInitable
        {
            public int Inits, DeInits;
            public void Init() => Inits++;
            public void DeInit() => DeInits++;
        }

        /// <summary>A quit the test asked for ends the run, as the player does.</summary>
        [TearDown]
        public void EndRequestedQuit()
        {
            // Set by the tests that click Yes on the quit popup or close the privacy policy. It is
            // handled after every test, so a requested quit never carries into the next one.
            if (Application.QuitRequested)
            {
                EngineStandIn.EndApplication();
            }
        }

        /// <summary>The menu of a later start (the policy accepted in an earlier run), its no-ads offer declined.</summary>
        private IEnumerator StartMenu()
        {
            yield return StartGame();
            // The key is saved before the restart so the restarted game finds the policy accepted.
            // Without it the policy is shown again after a restart, as the privacy-policy test
            // checks.
            Bean<IPreferenceManager>().SaveValue("PrivacyPolicyAcceptedKey", true);
            yield return Restart();
            // The second button is the decline. After it the menu holds the focus, so a mannequin
            // preview is shown.
            Bean<YesNoView>().SecondButtonClick();
        }

        /// <summary>In the game: the location loaded beside the mission and made active.</summary>
        private static IEnumerator InGame() => Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");

        /// <summary>
        /// Null whenever the menu has lost the focus to a popup. Otherwise it is the mannequin that
        /// the menu and shop share.
        /// </summary>
        private static GameObject PreviewModel() => Bean<IModelPreviewManager>().GetTargetModel();

        [UnityTest]
        public IEnumerator Leaving_the_menu_drops_the_storage_scene_listeners_and_keeps_global_ones()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            int scene = 0, global = 0;
            storage.AddListener<StorageChangeCountEvent>(p => scene++);
            // The mission also sets the player's level on its first start: only money is counted.
            storage.AddListener<StorageChangeCountEvent>(p => global += p.ItemId == "Currency/Money" ? 1 : 0, EventContextType.Global);

            // Going into the game unloads the Menu scene. That unload drops the listener added in
            // the scene context and keeps the global one.
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return InGame();
            Assert.IsFalse(SceneManager.GetSceneByName("Menu").isLoaded);
            // One money change after the unload, so the expected counts are 0 for the scene
            // listener and 1 for the global one.
            storage.ChangeItemCount("Currency/Money", 1);

            Assert.AreEqual(0, scene);
            Assert.AreEqual(1, global);
        }

        [UnityTest]
        public IEnumerator Catalogues_find_clothes_as_shop_items_and_not_ammo_as_a_weapon()
        {
            yield return StartGame();
            var databases = Bean<IDatabaseManager>();

            // Asked for as a ShopItemInfo, the jacket entry is still found, and it comes back as
            // its subtype ClothesInfo.
            Assert.IsInstanceOf<ClothesInfo>(databases.GetInfo<ShopItemInfo>("Cloth/Jacket"));
            Assert.IsNotNull(databases.GetInfo<IInfo>("Ammo/9mm"));
            // Ammo is found as a plain IInfo, but a WeaponInfo lookup gives null instead of an
            // entry of the wrong type.
            Assert.IsNull(databases.GetInfo<WeaponInfo>("Ammo/9mm"));
        }

        [UnityTest]
        public IEnumerator Exit_focuses_the_popup_and_menu_buttons_swap_the_content()
        {
            yield return StartMenu();
            var panels = Bean<IPanelManager>();
            var main = Bean<MainUIView>();
            Assert.IsNotNull(PreviewModel(), "the focused menu shows its mannequin");

            // The exit popup takes the focus, so the menu's mannequin is released until the No
            // click closes the popup.
            main.ExitButtonClick();
            Assert.IsTrue(panels.IsHaveOpenedPopup());
            Assert.IsNull(PreviewModel(), "the menu lost the focus");
            Bean<YesNoView>().SecondButtonClick();
            Assert.IsFalse(panels.IsHaveOpenedPopup());
            Assert.IsNotNull(PreviewModel(), "the menu has the focus again");

            // Shop and daily tasks are content views, and opening one hides the main view. The
            // toolbar's menu button shows the main view again before the second swap.
            main.ShopButtonClick();
            Assert.AreSame(Bean<ShopView>(), panels.GetCurrentOpenedContentView());
            Assert.IsFalse(main.gameObject.activeSelf);
            Bean<MenuToolbarView>().GoToMenuButtonClick();
            main.DailyTasksButtonClick();
            Assert.AreSame(Bean<DailyTasksView>(), panels.GetCurrentOpenedContentView());
            Assert.IsFalse(main.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator Yes_on_the_quit_popup_saves_quits_and_closes()
        {
            yield return StartGame();
            Bean<IPreferenceManager>().SaveValue("QuitTest", 7);
            // The PlayerPrefs key for QuitTest. SaveValue alone leaves it unwritten, as the next
            // assert shows, and the Yes click is what writes it.
            string key = Bean<ISerializationKeyBuilder>().BuildKey("QuitTest");

            Bean<MainUIView>().ExitButtonClick();
            Assert.IsFalse(PlayerPrefs.HasKey(key));
            Bean<YesNoView>().FirstButtonClick();

            Assert.IsTrue(PlayerPrefs.HasKey(key));
            Assert.IsTrue(Application.QuitRequested);
            Assert.IsFalse(Bean<YesNoView>().gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator The_privacy_policy_shows_its_link_quits_when_closed_and_enters_the_tutorial_once_accepted()
        {
            yield return StartGame();
            var policy = Bean<PrivacyPolicyView>();
            Assert.IsTrue(policy.gameObject.activeSelf, "shown on the first start");
            // The link button is found by its object name, and its onClick event is invoked, so
            // the call joined to it in the scene runs.
            policy.transform.Find("ShowPrivatePolicyClicked").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.AreEqual("https://example.com/privacy-policy", Application.LastOpenedURL);
            // Closing the policy without accepting requests a quit.
            policy.CloseButtonClicked();
            Assert.IsTrue(Application.QuitRequested);

            // Nothing accepted the policy before this restart, so it is shown again. Accepting it
            // saves the key and sends this start into the tutorial mission.
            yield return Restart();
            policy = Bean<PrivacyPolicyView>();
            Assert.IsTrue(policy.gameObject.activeSelf, "shown until accepted");
            policy.AcceptButtonClicked();
            Assert.IsTrue(PlayerPrefs.HasKey(Bean<ISerializationKeyBuilder>().BuildKey("PrivacyPolicyAcceptedKey")));
            yield return InGame();
            Assert.IsTrue(Bean<ILoadSceneManager>().IsMissionSceneLoaded("TutorialMission"));
            Assert.AreEqual(GameModeType.Tutorial, Bean<IGameModeManager>().CurrentGameMode());
            Assert.IsFalse(policy.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator The_shop_and_the_menu_share_one_pooled_mannequin()
        {
            yield return StartMenu();
            var mannequin = PreviewModel();
            // Counts deactivations, to show that the mannequin goes back to the pool and is taken
            // out again on each view change, instead of staying active.
            var counter = mannequin.AddComponent<DisableCounter>();

            Bean<MainUIView>().ShopButtonClick();
            Assert.AreSame(mannequin, PreviewModel());
            Assert.IsTrue(mannequin.activeSelf);
            Assert.Greater(counter.Count, 0, "back in the pool between the views");
            // Reset so that the second swap has to deactivate the mannequin again on its own.
            counter.Count = 0;

            Bean<MenuToolbarView>().GoToMenuButtonClick();
            Assert.AreSame(mannequin, PreviewModel());
            Assert.IsTrue(mannequin.activeSelf);
            Assert.Greater(counter.Count, 0, "back in the pool between the views");
        }

        [UnityTest]
        public IEnumerator A_touch_pad_drag_gives_a_clamped_negated_horizontal_and_a_press()
        {
            yield return StartMenu();
            var pad = Bean<MainUIView>().GetComponentInChildren<InputTouchPad>();
            float horizontal = 0f, press = -1f;
            Bean<IInputManager>().SubscribeToInputEvent(InputType.Horizontal, v => horizontal = v);
            Bean<IInputManager>().SubscribeToInputEvent(InputType.TouchPadPress, v => press = v);
            var pointer = new PointerEventData { position = new Vector2(500f, 500f) };

                        // Pointer down sends a press of 1. The drag makes the pad follow the
                        // pointer's position on each frame.
                        pad.OnPointerDown(pointer);
            pad.OnDrag(pointer);
            Assert.AreEqual(1f, press);
            // A move of 4.8 to the right gives -0.25 after one frame, so the sign of the
            // horizontal value is flipped.
            pointer.position += new Vector2(4.8f, 0f);
            yield return null;
            Assert.AreEqual(-0.25f, horizontal, 1e-4f);
            // A further 192 (196.8 in all) would go past -1, and the value stays clamped at -1.
            pointer.position += new Vector2(192f, 0f);
            yield return null;
            Assert.AreEqual(-1f, horizontal);

            // Ending the drag and lifting the pointer set both the horizontal value and the press
            // back to 0.
            pad.OnEndDrag(pointer);
            pad.OnPointerUp(pointer);
            Assert.AreEqual(0f, horizontal);
            Assert.AreEqual(0f, press);
        }

        [UnityTest]
        public IEnumerator Horizontal_input_turns_the_preview_slower_and_slower_which_then_resets_and_sways_a_little()
        {
            yield return StartMenu();
            // The mannequin's grandparent is the transform that turns.
            var pivot = PreviewModel().transform.parent.parent;

            // One Horizontal input of 1. For 25 frames the turn grows past 10 degrees, and the
            // next 20 frames add less than half of that, so it slows.
            Bean<IInputManager>().RaiseInputEvent(InputType.Horizontal, 1f);
            yield return Frames(25);
            float firstHalf = Quaternion.Angle(pivot.localRotation, Quaternion.identity);
            Assert.Greater(firstHalf, 10f);
            yield return Frames(20);
            Assert.Less(Quaternion.Angle(pivot.localRotation, Quaternion.identity) - firstHalf, firstHalf / 2f);

            // After 60 more frames the turn has reset. The 150 frames sampled next must stay
            // within 10 degrees of the rest rotation (plus a small tolerance), which is the sway.
            yield return Frames(60);
            float largest = 0f;
            for (int i = 0; i < 150; i++)
            {
                yield return null;
                largest = Mathf.Max(largest, Quaternion.Angle(pivot.localRotation, Quaternion.identity));
            }
            Assert.LessOrEqual(largest, 10.001f);
        }

        [UnityTest]
        public IEnumerator The_preview_sits_on_the_ray_from_the_ui_camera_to_its_place_and_the_camera_is_off_in_game()
        {
            yield return StartMenu();
            var camera = Bean<UICameraManager>().GetComponentInChildren<Camera>(true);
            var place = Bean<MainUIView>().transform.Find("playerPlace");
            yield return null;

            Vector3 from = camera.transform.position;
            // The ray from the UI camera towards the player place must hit the mannequin's
            // collider first, so the mannequin lies on that line.
            Assert.IsTrue(Physics.Raycast(from, place.position - from, out RaycastHit hit));
            Assert.AreSame(PreviewModel(), hit.collider.gameObject);
            Assert.IsTrue(camera.gameObject.activeInHierarchy);

            Bean<MainUIView>().ContinueGameButtonClick();
            yield return InGame();
            // Once the game is entered, the UI camera's object is no longer active.
            Assert.IsFalse(camera.gameObject.activeInHierarchy);
        }
        [UnityTest]
        public IEnumerator A_drag_on_the_shop_list_selects_the_item_nearest_the_centre_and_release_centres_it()
        {
            yield return StartMenu();
            Bean<MainUIView>().ShopButtonClick();
            var shop = Bean<ShopView>();
            var scroll = shop.GetComponentInChildren<SelectingScroll>();
            var centre = scroll.transform.Find("centerPlace");
            var items = scroll.GetComponentsInChildren<ItemViewButton>();
            for (int i = 0; i < items.Length; i++)
            {
                // Items are set 200 apart, starting from the first. After 60 frames the scroll has
                // moved item 0 onto the centre.
                items[i].transform.localPosition = new Vector3(200f * i, 0f, 0f);
            }
            yield return Frames(60);
            Assert.AreEqual(centre.position.x, items[0].transform.position.x, 0.5f);

            var drag = new PointerEventData { delta = new Vector2(-150f, 0f) };
            scroll.OnBeginDrag(drag);
            scroll.OnDrag(drag);
            // The selection follows the drag at once, before the drag ends. After release the
            // scroll settles item 1 on the centre.
            Assert.AreEqual(items[1].GetItemInfo(), shop.GetComponentInChildren<ShopItemInfoPanel>().GetItemInfoView().Name);
            scroll.OnEndDrag(drag);
            yield return Frames(60);
            Assert.AreEqual(centre.position.x, items[1].transform.position.x, 0.5f);
        }
        [UnityTest]
        public IEnumerator Catalogues_list_entries_by_shop_category_and_by_type_and_know_no_unknown_name()
        {
            yield return StartGame();
            var databases = Bean<IDatabaseManager>();

            var melee = databases.GetAllInfoByShopCategory<ShopItemInfo>(ShopCategory.Melee).Select(i => i.GetName()).ToList();
            // AreEquivalent ignores order: the melee category holds exactly the bat and the knife.
            CollectionAssert.AreEquivalent(new[] { "Weapon/Bat", "Weapon/Knife" }, melee);
            CollectionAssert.Contains(databases.GetAllInfoByType<ClothesInfo>().Select(i => i.GetName()).ToList(), "Cloth/Jacket");
            // An unknown name gives null and does not throw.
            Assert.IsNull(databases.GetInfo<ShopItemInfo>("Cloth/Unknown"));
        }

        [UnityTest]
        public IEnumerator Closing_a_popup_gives_the_focus_to_the_popup_below_and_hidden_views_return_after_the_last_hider()
        {
            yield return StartGame();
            var panels = Bean<IPanelManager>();
            var policy = Bean<PrivacyPolicyView>().gameObject;
            Bean<MainUIView>().ExitButtonClick();
            // On a first start the policy is still open, so closing the exit popup gives the focus
            // back to the policy and not to the menu.
            Bean<YesNoView>().SecondButtonClick();
            Assert.IsTrue(panels.IsHaveOpenedPopup());
            Assert.IsNull(PreviewModel(), "the policy below keeps the focus from the menu");

            // Views hidden by several hiders stay hidden until every hider has unhidden them.
            // Unhiding the first hider alone leaves both views hidden.
            IUIHider first = Substitute.For<IUIHider>(), second = Substitute.For<IUIHider>();
            panels.HideUI(first);
            panels.HideUI(second);
            panels.UnhideUI(first);
            Assert.IsFalse(policy.activeSelf || Bean<MainUIView>().gameObject.activeSelf);
            panels.UnhideUI(second);
            Assert.IsTrue(policy.activeSelf && Bean<MainUIView>().gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator The_quit_popup_closed_with_no_keeps_no_stale_yes()
        {
            yield return StartGame();
            var yesNo = Bean<YesNoView>();
            Bean<MainUIView>().ExitButtonClick();
            yesNo.SecondButtonClick();

            // After No, a stray Yes click must not run the quit that the closed popup held.
            yesNo.FirstButtonClick();
            Assert.IsFalse(Application.QuitRequested);
        }

        [UnityTest]
        public IEnumerator A_pool_places_and_initialises_its_copies_and_takes_back_only_its_own_once()
        {
            yield return StartGame();
            var pool = Bean<IPoolManager>();
            var prefab = new GameObject("Probe");
            prefab.AddComponent<InitCounter>();
            EngineStandIn.MakePrefab(prefab);

            var copy = pool.GetFromPool(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
            var counter = copy.GetComponent<InitCounter>();
            Assert.AreEqual(new Vector3(1f, 2f, 3f), copy.transform.position);
            Assert.IsTrue(copy.activeSelf && counter.Inits == 1);
            // The prefab itself was never handed out by the pool, so returning it is refused.
            Assert.IsFalse(pool.ReturnToPool(prefab), "not a copy of the pool");
            Assert.IsTrue(pool.ReturnToPool(copy));
            // A successful return deactivates the copy and calls DeInit on it exactly once.
            Assert.IsFalse(copy.activeSelf || counter.DeInits != 1);
            Assert.IsFalse(pool.ReturnToPool(copy), "already back");
            // After the return, the next get hands back the same copy instead of making a new one.
            Assert.AreSame(copy, pool.GetFromPool(prefab));
        }

        [UnityTest]
        public IEnumerator Repeated_inputs_are_dropped_and_standalone_inputs_silence_the_touch_pad()
        {
            yield return StartMenu();
            var input = Bean<IInputManager>();
            var pad = Bean<MainUIView>().GetComponentInChildren<InputTouchPad>();
            int presses = 0;
            input.SubscribeToInputEvent(InputType.TouchPadPress, v => presses++);

            pad.OnPointerDown(new PointerEventData());
            // A second identical pointer down is dropped, so presses stays at 1.
            pad.OnPointerDown(new PointerEventData());
            Assert.AreEqual(1, presses);
            input.SetStandaloneInputsStatus(true);
            // With standalone inputs on, the pad's pointer up, which would otherwise send a press
            // of 0, reaches no subscriber.
            pad.OnPointerUp(new PointerEventData());
            Assert.AreEqual(1, presses);
        }
    }
}
