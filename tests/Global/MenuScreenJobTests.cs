/*
 * Drives the menu screens through their controls as the player would and checks what the game then
 * stores, shows and plays. A test loads the game with StartGame, or with StartMenu for a later
 * start with the policy accepted. It then fires button events by child path, sets dropdown values
 * and asks the beans for storage, slots, preferences, sounds and scenes. The helpers look up scene
 * children by path and read only their own active flags, labels, sprites and meshes. The inherited
 * teardown fails a test when a translation lookup misses, and this class's own teardown ends any
 * quit that a test asked for.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Common.PrivacyPolicy;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.MenuUI.InfoUIPanel;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.UI.IAP;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Global
{
    /// <summary>The menu screens: shop, main menu, toolbar, options, credits, world map, currency label.</summary>
    public class MenuScreenJobTests : GameTest
    {
        /// <summary>Every text the screens show has its translation.</summary>
        protected override string[] Unwanted => Untranslated;

        /// <summary>A quit the test asked for ends the run, as the player does.</summary>
        [TearDown]
        public void EndRequestedQuit()
        {
            // NUnit runs a derived class's TearDown before the base one, so the run has ended
            // before GameTest checks the log; a test that never asked to quit skips this.
            if (Application.QuitRequested)
            {
                EngineStandIn.EndApplication();
            }
        }

        /// <summary>A later start, the policy accepted: the "No Ads" offer is declined and the menu has the focus.</summary>
        private IEnumerator StartMenu()
        {
            // Saved before Restart so that the new run starts with the policy already accepted;
            // the preferences survive because only SetUp deletes them.
            Bean<IPreferenceManager>().SaveValue("PrivacyPolicyAcceptedKey", true);
            yield return Restart();
            // The second button of the prompt declines the offer.
            Click(Bean<YesNoView>(), "SecondButtonClick");
        }

        /// <summary>An object the scene builds under the owner, named after the field (a path for nested ones).</summary>
        private static T Child<T>(Component owner, string path) where T : Component
        {
            // Transform.Find follows slash-separated paths through nested children; a missing path
            // gives null, and the test then fails with a NullReferenceException.
            return owner.transform.Find(path).GetComponent<T>();
        }

        private static void Click(Component owner, string path)
        {
            // Invoking the event directly runs its persistent calls and then its listeners,
            // without checking interactable, so even a disabled button reacts.
            Child<Button>(owner, path).onClick.Invoke();
        }

        /// <summary>The shop on the tab given, its first item selected.</summary>
        private static ShopView OpenShopTab(string tab)
        {
            Bean<MainUIView>().ShopButtonClick();
            var shop = Bean<ShopView>();
            // The tab name and the "Tab/Button" suffix together form the path of the tab's button,
            // for example "Pistols" gives "PistolsTab/Button".
            Click(shop, tab + "Tab/Button");
            return shop;
        }

        private static bool Shown(Component owner, string path)
        {
            // activeSelf reads only the object's own flag, so a child under a hidden parent still
            // counts as shown.
            return owner.transform.Find(path).gameObject.activeSelf;
        }

        /// <summary>The toolbar's label of a currency.</summary>
        private static string Label(string currency)
        {
            // Inactive displays are searched too, and Single fails the test unless exactly one
            // display carries the currency's name.
            return Child<Text>(Bean<MenuToolbarView>().GetComponentsInChildren<AmountDisplay>(true).Single(d => d.name == currency), "amountText").text;
        }

        /// <summary>The sprites of the map marks shown.</summary>
        private static string ShownMarks()
        {
            // The kinds of mark the test sets, in the order shown: the mission's own marks (its player) come first.
            return string.Join(" ", Bean<MapManager>().GetComponentsInChildren<MapIcon>().Select(icon => icon.SpriteRenderer.sprite.name)
                .Where(kind => kind == "PlayerIcon" || kind == "MyProperty").Distinct());
        }

        private static bool MenuMusicPlays()
        {
            // SoundType.MenuMusic is compared with the clip name, so any playing source whose clip
            // has that name counts, whichever object it sits on.
            return Bean<SoundManager>().GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == SoundType.MenuMusic);
        }

        /// <summary>The credits rows in order, a title row marked by its shown logo.</summary>
        private static List<string> CreditRows()
        {
            // Inactive rows are left out, and the rows come in hierarchy order, which is the order
            // the panel lists them in.
            return Child<Transform>(Bean<InfoView>(), "contentTransform").GetComponentsInChildren<InfoItem>()
                .Select(row => (row.TitleImage.gameObject.activeSelf ? "# " : "") + row.TitleText.text).ToList();
        }

        [UnityTest]
        public IEnumerator The_shop_opens_on_melee_and_buying_a_pistol_pays_owns_and_equips_it_and_ammo_adds_a_clip()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            var shop = Bean<ShopView>();

            Bean<MainUIView>().ShopButtonClick();
            Assert.IsTrue(Shown(shop, "MeleeTab/activePanel") && !Shown(shop, "PistolsTab/activePanel"));
            // The shop must open on the melee tab with the bat as its first item, before any tab
            // is clicked.
            Assert.AreEqual("Weapon/Bat", shop.GetComponentsInChildren<ItemViewButton>().First().GetItemInfo());

            Click(shop, "PistolsTab/Button");
            Click(shop, "itemInfoPanel/buyButton");
            // The pistols tab selects its first item, the Glock; from a starting purse of 500 a
            // 200 price leaves 300, and the purchase also equips it.
            Assert.AreEqual(500 - 200, storage.Money);
            Assert.IsTrue(storage.IsItemBought("Weapon/Glock"));
            Assert.IsTrue(Bean<ISlotsManager>().IsItemEquipped("Weapon/Glock"));

            int ammo = storage.GetItemCount("Ammo/9mm");
            Click(shop, "itemInfoPanel/buyAmmoButton");
            // One ammo purchase adds 12 rounds to whatever count the player already has.
            Assert.AreEqual(ammo + 12, storage.GetItemCount("Ammo/9mm"));
        }

        [UnityTest]
        public IEnumerator The_menu_dresses_the_mannequin_animates_it_every_ten_real_seconds_and_exit_saves_and_quits()
        {
            yield return StartGame();
            // The jacket is owned and equipped in the first run, then StartMenu restarts, so the
            // mannequin must take the equipped clothes from the saved state.
            Bean<IStorageManager>().SetItemCount("Cloth/Jacket", 1);
            Bean<ISlotsManager>().EquipItem("Cloth/Jacket");
            yield return StartMenu();
            var main = Bean<MainUIView>();
            var mannequin = Bean<IModelPreviewManager>().GetTargetModel().GetComponentInChildren<ShopMannequin>();
            Assert.AreEqual("Cloth/Jacket", Child<SkinnedMeshRenderer>(mannequin, "Body").sharedMesh.name);
            // On a later start the main menu hides its map button.
            Assert.IsFalse(Child<Button>(main, "mapButton").gameObject.activeSelf);

            var animator = mannequin.GetComponent<Animator>();
            // The first preview trigger is waited for and then cleared, so the next one the test
            // sees comes from the timer alone.
            yield return Until(() => animator.GetBool("Preview"), 600);
            animator.ResetTrigger("Preview");
            // With time scale 0 only unscaled time passes, so the trigger can only come from a
            // period counted in real time.
            Time.timeScale = 0f;
            // The next trigger must still be unset after 490 frames and set within 20 more, so the
            // period falls between those two frame counts.
            yield return Frames(490);
            Assert.IsFalse(animator.GetBool("Preview"));
            yield return Frames(20);
            Assert.IsTrue(animator.GetBool("Preview"));

            Bean<IPreferenceManager>().SaveValue("ExitTest", 1);
            Click(main, "ExitButtonClick");
            Click(Bean<YesNoView>(), "FirstButtonClick");
            // The stored key is built by ISerializationKeyBuilder, so this checks that confirming
            // the exit wrote the saved value to PlayerPrefs before the quit request.
            Assert.IsTrue(PlayerPrefs.HasKey(Bean<ISerializationKeyBuilder>().BuildKey("ExitTest")));
            Assert.IsTrue(Application.QuitRequested);
        }

        [UnityTest]
        public IEnumerator The_toolbar_offers_the_menu_only_away_from_it_and_play_enters_the_game_without_menu_music()
        {
            yield return StartGame();
            var toolbar = Bean<MenuToolbarView>();
            // The go-to-menu button is looked up by name so that its own active flag can be read
            // before and after the shop opens.
            var goToMenu = toolbar.transform.Find("goToMenuButton").gameObject;
            Assert.IsFalse(goToMenu.activeSelf);
            Assert.IsTrue(MenuMusicPlays());

            Bean<MainUIView>().ShopButtonClick();
            Assert.IsTrue(goToMenu.activeSelf);
            // Play has to hide both the toolbar and the shop and stop the menu music at once; the
            // city scene only has to become active later, within the frame limit of Until.
            Click(toolbar, "PlayButtonClick");
            Assert.IsFalse(toolbar.gameObject.activeSelf || Bean<ShopView>().gameObject.activeSelf);
            Assert.IsFalse(MenuMusicPlays());
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
        }

        [UnityTest]
        public IEnumerator Options_pick_the_listed_language_switch_sound_off_and_on_switch_tabs_and_keep_the_vehicle_layout()
        {
            yield return StartGame();
            var main = Bean<MainUIView>();
            var options = Bean<OptionsUIView>();
            var localization = Bean<ILocalizationManager>();
            Click(main, "SettingsButtonClick");

            // A dropdown fires onValueChanged only when its index changes, so setting 1 selects
            // the second listed language through the event.
            Child<Dropdown>(options, "languageDropdown").value = 1;
            Assert.AreEqual(localization.GetAvaibleLanguages()[1], localization.GetCurrentLanguageType());
            // The first click turns sound off and makes the music slider non-interactable; the
            // second click turns it back on.
            Click(options, "EnableSound");
            Assert.IsFalse(Child<Slider>(options, "musicVolume").interactable);
            Assert.IsFalse(Bean<ISoundManager>().GetEnableSoundStatus());
            Click(options, "EnableSound");
            Assert.IsTrue(Bean<ISoundManager>().GetEnableSoundStatus());
            Click(options, "TankTabClicked");
            Assert.IsTrue(Shown(options, "TankTab") && !Shown(options, "CarTab"));
            Click(options, "CarTabClicked");
            Assert.IsTrue(Shown(options, "CarTab") && !Shown(options, "TankTab"));
            // The controls tab is clicked last, so only its sprite is the enabled one and the game
            // and sound tabs show the disabled sprite.
            Click(options, "ControlsPage/ControlsTab");
            CollectionAssert.AreEqual(new[] { "tabSpriteDisabled", "tabSpriteDisabled", "tabSpriteEnabled" },
                new[] { "Game", "Sound", "Controls" }.Select(tab => Child<Image>(options, tab + "Page/" + tab + "Tab").sprite.name));
            // Steps the car layout back to Joystick, which the restart below must keep.
            Click(options, "choosePrewControlPanelButton");

            Click(Bean<MenuToolbarView>(), "GoToMenuButtonClick");
            Click(main, "SettingsButtonClick");
            // Reopening the options must leave exactly two pager dots, so the dots are not built
            // again on each open.
            Assert.AreEqual(2, Child<RectTransform>(options, "contentPlace").GetComponentsInChildren<Image>().Length);
            yield return Restart();
            Assert.AreEqual(UIVehicleControlType.Joystick, Bean<IVehicleGlobalControlManager>().GetCurrentControlType());
        }

        [UnityTest]
        public IEnumerator Credits_list_each_station_but_turn_off_with_its_tracks_then_the_custom_entry_on_every_open()
        {
            yield return StartGame();
            var main = Bean<MainUIView>();
            // A "# " prefix marks a title row; each station's title row is followed by its tracks,
            // and the custom entry comes last.
            var rows = new[] { "# Radio/Rock", "Rock1", "Rock2", "# Radio/Jazz", "Jazz1", "Made with Injectro" };

            Click(main, "InfoButtonClick");
            CollectionAssert.AreEqual(rows, CreditRows());
            // The list is read again after going back to the menu and reopening credits, so
            // repeated opens must not add rows.
            Click(Bean<MenuToolbarView>(), "GoToMenuButtonClick");
            Click(main, "InfoButtonClick");
            CollectionAssert.AreEqual(rows, CreditRows());
        }

        [UnityTest]
        public IEnumerator The_currency_labels_follow_their_own_currency_and_stay_live_after_a_mission_unload()
        {
            yield return StartGame();
            var shop = Bean<ShopView>();
            Bean<MainUIView>().ShopButtonClick();
            // The second item on the melee tab, where the shop opens, is selected by its own
            // button.
            Click(shop.GetComponentsInChildren<ItemViewButton>()[1], "button");
            Click(shop, "itemInfoPanel/buyButton");
            // 500 minus the item's 50 leaves "450"; the gems label stays at the 5 the player
            // starts with, so each label tracks only its own currency.
            Assert.AreEqual("450", Label("Currency/Money"));
            Assert.AreEqual("5", Label("Currency/Gems"));

            Bean<MenuToolbarView>().PlayButtonClick();
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
            // The mission scene is unloaded while the city stays, and the label must still follow
            // storage afterwards: 450 plus 100 gives "550".
            Bean<ILoadSceneManager>().UnloadScene("TutorialMission");
            yield return Until(() => !SceneManager.GetSceneByName("TutorialMission").isLoaded);
            Bean<IStorageManager>().ChangeItemCount("Currency/Money", 100);
            Assert.AreEqual("550", Label("Currency/Money"));
        }

        [UnityTest]
        public IEnumerator A_map_sort_button_hides_its_kind_of_marks_shows_them_on_a_second_click_and_closing_resets()
        {
            yield return StartGame();
            // Accepting the policy is what leads on to the city scene that holds the map.
            Bean<PrivacyPolicyView>().AcceptButtonClicked();
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
            var map = Bean<IMapManager>();
            var view = Bean<MapView>();
            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Map);
            // Ids the mission's runtime ids do not reach.
            map.SetMapIcon(1001, MapIconType.PlayerIcon, Vector3.zero, Quaternion.identity);
            // The second mark is of the kind the bought-property sort filters, and it sits at a
            // different spot from the player mark.
            map.SetMapIcon(1002, MapIconType.MyProperty, Vector3.one, Quaternion.identity);
            map.SetCenterTarget(1001);
            // A frame passes after each change so that the map can update which marks are active.
            yield return null;
            Assert.AreEqual("PlayerIcon MyProperty", ShownMarks());

            Click(view, "BoughtPropertySort");
            yield return null;
            Assert.AreEqual("PlayerIcon", ShownMarks());
            Click(view, "BoughtPropertySort");
            yield return null;
            Assert.AreEqual("PlayerIcon MyProperty", ShownMarks());

            // The marks are hidden again before leaving, so the reopened map has to show both
            // kinds because closing reset the sort.
            Click(view, "BoughtPropertySort");
            Click(Bean<MenuToolbarView>(), "GoToMenuButtonClick");
            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Map);
            yield return null;
            Assert.AreEqual("PlayerIcon MyProperty", ShownMarks());
        }

        [UnityTest]
        public IEnumerator A_gems_item_beyond_the_purse_spends_nothing_and_its_prompt_leads_to_the_gems_tab()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            var shop = OpenShopTab("Head");

            // The crown, first on the head tab, costs more gems than the 5 held, so buying it must
            // leave both the gems and ownership unchanged.
            Click(shop, "itemInfoPanel/buyButton");
            Assert.AreEqual(5, storage.Gems);
            Assert.IsFalse(storage.IsItemBought("Cloth/Crown"));
            var prompt = Bean<YesNoView>();
            Assert.AreEqual(Bean<ILocalizationManager>().Translate("GO TO SHOP"), Child<Text>(prompt, "messageText").text);

            // Confirming the prompt opens the in-app purchase list, which must show the gem pack
            // and nothing else.
            Click(prompt, "FirstButtonClick");
            var listed = Child<RectTransform>(Bean<IAPView>(), "contentPlace").GetComponentsInChildren<IAPViewItem>();
            CollectionAssert.AreEqual(new[] { "Gem pack" }, listed.Select(item => Child<Text>(item, "nameText").text));
        }

        [UnityTest]
        public IEnumerator A_selected_cloth_is_only_tried_on_and_the_menu_keeps_the_equipped_clothes()
        {
            yield return StartGame();
            yield return StartMenu();
            // Opening the body tab selects the jacket, which the mannequin shows but the slots
            // must not equip.
            OpenShopTab("Body");
            var body = Bean<IModelPreviewManager>().GetTargetModel().transform.Find("Body").GetComponent<SkinnedMeshRenderer>();
            Assert.AreEqual("Cloth/Jacket", body.sharedMesh.name);
            Assert.IsFalse(Bean<ISlotsManager>().IsItemEquipped("Cloth/Jacket"));

            // Leaving the shop puts the default body back on the mannequin.
            Click(Bean<MenuToolbarView>(), "GoToMenuButtonClick");
            Assert.AreEqual("Cloth/DefaultBody", body.sharedMesh.name);
        }

        [UnityTest]
        public IEnumerator A_countable_item_is_bought_one_at_a_time_until_its_cap()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            var shop = OpenShopTab("Items");

            // Two purchases give a count of 2 out of the cap of 3, so buying stays offered.
            Click(shop, "itemInfoPanel/buyButton");
            Click(shop, "itemInfoPanel/buyButton");
            Assert.AreEqual(2, storage.GetItemCount("Item/SmallMedkit"));
            Assert.IsTrue(Shown(shop, "itemInfoPanel/buyButton"));
            Assert.AreEqual("2/3", Child<Text>(shop, "itemInfoPanel/countText").text);
            Click(shop, "itemInfoPanel/buyButton");
            // The third purchase reaches the cap: 500 minus 3 × 20 leaves 440, and the buy, equip
            // and unequip buttons are all hidden.
            Assert.AreEqual(500 - 3 * 20, storage.Money);
            Assert.IsFalse(Shown(shop, "itemInfoPanel/buyButton") || Shown(shop, "itemInfoPanel/equipButton") || Shown(shop, "itemInfoPanel/unequipButton"));
        }

        [UnityTest]
        public IEnumerator The_item_panel_offers_unequip_equip_or_buy_by_state_and_ammo_only_below_the_maximum()
        {
            yield return StartGame();
            var storage = Bean<IStorageManager>();
            var shop = OpenShopTab("Melee");
            // The bat starts equipped, so the panel offers unequip; once unequipped and still
            // owned it offers equip instead of buy.
            Assert.IsTrue(Shown(shop, "itemInfoPanel/unequipButton") && !Shown(shop, "itemInfoPanel/equipButton"));
            Click(shop, "itemInfoPanel/unequipButton");
            Assert.IsFalse(Bean<ISlotsManager>().IsItemEquipped("Weapon/Bat"));
            Assert.IsTrue(Shown(shop, "itemInfoPanel/equipButton") && !Shown(shop, "itemInfoPanel/buyButton"));

            // With 120 rounds set before the pistol is selected, the buy-ammo button must be
            // non-interactable while the panel itself stays shown.
            storage.SetItemCount("Ammo/9mm", 120);
            Click(shop, "PistolsTab/Button");
            Assert.IsTrue(Shown(shop, "itemInfoPanel/buyButton") && Shown(shop, "itemInfoPanel/ammoPanel"));
            Assert.IsFalse(Child<Button>(shop, "itemInfoPanel/buyAmmoButton").interactable);
        }

        [UnityTest]
        public IEnumerator The_control_pagers_arrows_step_within_their_layouts_and_save_the_chosen_ones()
        {
            yield return StartGame();
            Bean<MainUIView>().SettingsButtonClick();
            var options = Bean<OptionsUIView>();
            // The car starts on its default Buttons layout, the last; the tank on its first.
            Assert.IsFalse(Shown(options, "chooseNextControlPanelButton") || Shown(options, "choosePrewTankControlPanelButton"));
            // The pager dots are the car layouts'.
            string[] Dots() => Child<RectTransform>(options, "contentPlace").GetComponentsInChildren<Image>().Select(dot => dot.sprite.name).ToArray();
            // The enabled dot is last because the car starts on its last layout.
            CollectionAssert.AreEqual(new[] { "pointSpriteDisabled", "pointSpriteEnabled" }, Dots());
            // Stepping back reaches Joystick, the first layout, which hides the back arrow;
            // stepping forward returns to Buttons and saves it as the control type.
            Click(options, "choosePrewControlPanelButton");
            Assert.IsTrue(Shown(options, "CarJoystick") && !Shown(options, "CarButtons"));
            Assert.IsFalse(Shown(options, "choosePrewControlPanelButton"));
            Click(options, "chooseNextControlPanelButton");
            Assert.IsTrue(Shown(options, "CarButtons") && Shown(options, "choosePrewControlPanelButton"));
            Assert.IsFalse(Shown(options, "chooseNextControlPanelButton"));
            Assert.AreEqual(UIVehicleControlType.Buttons, Bean<IVehicleGlobalControlManager>().GetCurrentControlType());

            // The tank goes from the camera-dependent layout to the vehicle-dependent one, its
            // last, which hides the forward arrow.
            Click(options, "chooseNextTankControlPanelButton");
            Assert.IsTrue(Shown(options, "TankVehicleDependend") && !Shown(options, "TankCameraDependent"));
            Assert.IsFalse(Shown(options, "chooseNextTankControlPanelButton"));
            // The default passed to LoadValue is the opposite of the expected value, so the
            // assertion only holds when a value was actually saved.
            Assert.IsFalse(Bean<IPreferenceManager>().LoadValue("IsTankInputsAboutCameraKey", true));
            Click(options, "choosePrewTankControlPanelButton");
            Assert.IsTrue(Shown(options, "TankCameraDependent"));
            Assert.IsFalse(Shown(options, "choosePrewTankControlPanelButton"));
            CollectionAssert.AreEqual(new[] { "pointSpriteDisabled", "pointSpriteEnabled" }, Dots());
            Assert.IsTrue(Bean<IPreferenceManager>().LoadValue("IsTankInputsAboutCameraKey", false));
        }
    }
}
