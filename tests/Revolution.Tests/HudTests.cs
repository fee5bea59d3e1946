/*
 * Drives the combat HUD and the encyclopedia through the game's messaging events and checks what
 * the screen shows. Tests either boot to the menu with chosen encyclopedia entries and build a
 * bare HUD, or start a battle through CombatScene, where DressCombatHud fills in the HUD parts the
 * scene setup does not wire. Events go out on the "GamePlay" channel as the combat actions send
 * them, time advances through EngineLoop or the battle's Frames and Seconds, and assertions read
 * private fields through SceneBuilder.Get. HudScene gathers the shared building and reading steps,
 * so each test states only its own scenario.
 */
using System.Collections.Generic;
using System.IO;
using I2.Loc;
using Newtonsoft.Json.Linq;
using Revolution.Game;
using Revolution.Game.Data.Mission;
using Revolution.Game.Messaging;
using Revolution.Game.UI;
using Revolution.Game.Unit;
using Revolution.Host;
using Revolution.UI;
using Revolution.UI.GameCombat;
using TMPro;
using TortaRia.Core.Messaging;
using TortaRia.Core.Messaging.EventSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Entries = Revolution.Game.EncyclopediaManager.Entries;

namespace Revolution.Tests
{
    /// <summary>
    /// Inherits the per-test engine reset and the emptied data folder, so every save file read here
    /// is one this test wrote.
    /// </summary>
    public class HudTests : EngineTest
    {
        [Fact]
        public void AnUnlockIsSavedAnnouncedFlashedAndTheEncyclopediaShowsOnlyUnlockedEntries()
        {
            // The three entries exist in the encyclopedia asset but none is unlocked yet; slot 0
            // is loaded, so unlocks land in slot0.save.
            EncyclopediaManager encyclopedia = HudScene.BootWithEncyclopedia(Entries.MoveUnits, Entries.Attacking, Entries.Targets);
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("Encyclopedia/Attacking_text", "Tap an enemy in range.");
            LocalizationManager.AddTerm("Encyclopedia/Targets_text", "Destroy the marked units.");
            CombatHUDController hud = HudScene.CreateHud();
            // The HUD registers for its messages before any unlock, so it receives each one.
            hud.RegisterMessages();
            List<Entries> announced = new List<Entries>();
            // Records the entry id of each ENTRY_UNLOCKED event on the GameManager channel, in the
            // order they arrive.
            MessagingManager.Instance.RegisterEvent("GameManager", EncyclopediaEvent.ENTRY_UNLOCKED, e => announced.Add(((EncyclopediaEvent)e).m_EntryId));

            // The calls CombatController makes when a mission's battle begins.
            encyclopedia.UnlockEncyclopediaEntry(Entries.Attacking);
            encyclopedia.UnlockEncyclopediaEntry(Entries.Targets);
            // Unlocking an entry twice is harmless: no second save entry, no second announcement.
            encyclopedia.UnlockEncyclopediaEntry(Entries.Attacking);

            // Two events for three calls: the repeated unlock of Attacking adds nothing.
            Assert.Equal(new[] { Entries.Attacking, Entries.Targets }, announced);
            JObject slot = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "slot0.save")));
            // The slot keeps entries as their integer values in unlock order, Attacking then
            // Targets; MoveUnits, never unlocked, is absent.
            Assert.Equal(new[] { 1, 4 }, slot["m_Data"]["encyclopedia_entries"]["m_Entries"].ToObject<int[]>());

            // Each unlock's icon shows for 5 s, fades for 2 s, and the next follows 5 s later.
            InfoButton info = hud.m_InfoButtonReference;
            // At half a second a step the clock stands at 1 s, and the first icon is up at full
            // scale.
            EngineLoop.Run(2, 0.5f);
            Assert.True(info.gameObject.activeSelf);
            Assert.Equal(Vector3.one, info.transform.localScale);
            // Seven more seconds bring it to 8 s, past the 5 s show and the 2 s fade, so the icon
            // is gone.
            EngineLoop.Run(14, 0.5f);
            Assert.False(info.gameObject.activeSelf);
            // At 13 s the icon is up again, now for the second unlock, Targets.
            EngineLoop.Run(10, 0.5f);
            Assert.True(info.gameObject.activeSelf);

            // The icon opens the entry it shows.
            info.GetComponent<Button>().onClick.Invoke();
            // The encyclopedia screen is a private field of the manager; its sprite is the one
            // loaded by the entry's enum name in BootWithEncyclopedia.
            EncyclopediaUI screen = (EncyclopediaUI)SceneBuilder.Get(encyclopedia, "m_EncyclopediaUI");
            Assert.True(screen.gameObject.activeInHierarchy);
            Assert.Equal("Targets", screen.m_EntryImage.sprite.name);
            Assert.Equal("Destroy the marked units.", screen.m_EntryText.text);
            // Only unlocked entries get a list button; MoveUnits is in the asset but is not
            // listed.
            Assert.Equal(new[] { (int)Entries.Attacking, (int)Entries.Targets }, HudScene.VisibleEntryButtons(screen));

            // The HUD's button opens it on the first unlocked entry; a list button selects another.
            screen.gameObject.SetActive(false); // closed
            // Reopened from the HUD, the screen starts at the first unlocked entry, Attacking,
            // whichever entry it showed last.
            hud.ShowEncyclopedia();
            Assert.Equal("Tap an enemy in range.", screen.m_EntryText.text);
            HudScene.EntryButton(screen, Entries.Targets).onClick.Invoke();
            Assert.Equal("Targets", screen.m_EntryImage.sprite.name);
            // Any exception the engine loop recorded during the run fails the test.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheSecondMissionsBattleUnlocksItsEntriesAndTheHudFlashesTheirIcon()
        {
            // Configure runs inside the scene build, so the HUD parts exist before the battle
            // starts.
            CombatScene.Setup setup = new CombatScene.Setup { Configure = HudScene.DressCombatHud };
            setup.Squad[0] = CombatScene.Soldier();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 6, 6));
            // Starting the battle unlocks the mission's entries and saves them; no time is
            // advanced before the checks.
            CombatScene.Battle b = CombatScene.Start(setup);

            // Mission ids count from zero here, so id 1 is the second mission.
            Assert.Equal(1, b.Mission.m_Data.m_MissionID);
            JObject slot = JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "slot0.save")));
            // The battle's unlocks appear in the slot file in this order, read back as enum
            // values.
            Assert.Equal(new[] { Entries.Targets, Entries.Towers, Entries.AttackingAutoPilot }, slot["m_Data"]["encyclopedia_entries"]["m_Entries"].ToObject<Entries[]>());
            // The info button is already active straight after the start, so the flash begins
            // together with the unlocks.
            Assert.True(b.Hud.m_InfoButtonReference.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void BeforeConfirmingAnAttackThePanelsShowHpBeforeAndAfterTheCounterAndTheHitAndCriticalChances()
        {
            LocalizationManager.AddLanguage("English");
            // The panels build their labels from these terms, which gives "25% critical" and "25%
            // hit" below.
            LocalizationManager.AddTerm("GeneralUI/txt_critical", "critical");
            LocalizationManager.AddTerm("GeneralUI/txt_hit", "hit");
            CombatScene.Setup setup = new CombatScene.Setup { Configure = HudScene.DressCombatHud };
            // The soldier's stats are fixed so every preview number can be traced.
            setup.Squad[0] = CombatScene.Soldier().With(u => u.Stats = new StatusSet(5, 0, 25, 3, 1, 10, 10));
            // The enemy is an auto with a pilot, so the enemy panel has a base group for the auto
            // and a detail group for the pilot.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Auto("Republic"), 2, 3) { Pilot = CombatScene.Pilot("Republic") });
            CombatScene.Battle b = CombatScene.Start(setup);

            // Selecting the soldier and then tapping the enemy in range opens the attack preview
            // without confirming the attack.
            b.Tap(b.Squad(0));
            b.Tap(b.UnitAt(2, 3));

            // 5 attack at full HP is 6, less 1 defence: the auto goes 20 -> 15; at 75% it counters
            // with 6 (10 -> 4).
            HPChangeInfoComponent attacker = HudScene.Panel(b, "m_InteractAllyInfoUI", "BaseInfo");
            HPChangeInfoComponent auto = HudScene.Panel(b, "m_InteractEnemyInfoUI", "BaseInfo");
            HPChangeInfoComponent pilot = HudScene.Panel(b, "m_InteractEnemyInfoUI", "DetailInfo");
            // The attacker's row shows its HP before the counter, 10, and after it, 4.
            Assert.Equal(new[] { "10", "4" }, HudScene.BeforeAfter(attacker));
            Assert.Equal(new[] { "20", "15" }, HudScene.BeforeAfter(auto));
            // A falling value takes the down colour set in DressCombatHud, red; the before value
            // keeps the neutral white.
            Assert.Equal(new Color(1, 0, 0, 1), HudScene.Text(auto, "m_LifeAfter").color);
            Assert.Equal(Color.white, HudScene.Text(auto, "m_LifeBefore").color);
            Assert.Equal("25% critical", HudScene.Text(auto, "m_CriticalPercent").text);
            Assert.Equal("25% hit", HudScene.Text(pilot, "m_CriticalPercent").text);
            // The preview changes nothing: the auto still has 20 HP.
            Assert.Equal(20, b.UnitAt(2, 3).m_UnitInfo.m_CurrentAttributeSet.m_HpCurrent);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AHitShowsItsNumberAndTheHpBarFallsArrowsFollowTheirUnitsAndTheMenuLocksTheTurn()
        {
            LocalizationManager.AddLanguage("English");
            LocalizationManager.AddTerm("LevelNames-Chapter1/level01", "The Bridge");
            LocalizationManager.AddTerm("goal_destroy", "Destroy");
            LocalizationManager.AddTerm("goal_destroy_all", "Destroy every enemy unit.");
            // A destroy goal with a description term gives both the battle start and the menu
            // their goal texts.
            CombatScene.Setup setup = new CombatScene.Setup { Configure = HudScene.DressCombatHud, Goal = ScriptableObject.CreateInstance<DestroyDescriptor>() };
            setup.Goal.m_GoalDescription = "goal_destroy_all";
            setup.Squad[0] = CombatScene.Soldier();
            setup.Squad[1] = CombatScene.Pilot();
            // Target marks this enemy, so it gets an arrow from the target arrow pool.
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Soldier("Republic"), 1, 4) { Target = true });
            // An auto with no pilot; its arrow shows only once a pilot is selected.
            setup.Enemies.Add(CombatScene.Enemy.EmptyAuto(4, 3));
            CombatScene.Battle b = CombatScene.Start(setup);
            CombatHUDController hud = b.Hud;

            // The battle start banner shows the translated texts.
            Assert.Equal("The Bridge", hud.m_BattleStart.m_MissionTitle.text);
            Assert.Equal("Destroy", hud.m_BattleStart.m_MissionGoalTitle.text);
            Assert.Equal("Destroy every enemy unit.", hud.m_BattleStart.m_MissionGoalDesc.text);
            CombatMenuController menu = (CombatMenuController)SceneBuilder.Get(hud, "m_MenuController");
            // The menu, by contrast, holds the terms themselves on its Localize components.
            Assert.Equal("LevelNames-Chapter1/level01", menu.m_MissionTitle.Term);
            Assert.Equal("goal_destroy_all", menu.m_MainGoalDescription.Term);

            UnitController enemy = b.UnitAt(1, 4);
            UITargetArrow target = CombatScene.Get<UITargetArrow>(enemy, "m_TargetArrow");
            Assert.True(target.gameObject.activeInHierarchy);
            // The enemy is moved by hand to check that the arrow tracks the unit each frame rather
            // than its tile.
            enemy.transform.position += Vector3.right;
            b.Frames(1);
            // The arrow sits 0.9 units above the enemy, converted through the HUD's own resolution
            // mapping.
            Assert.Equal(HudScene.OnScreen(hud, enemy.transform.position + Vector3.up * 0.9f), HudScene.Anchor(target, "m_RectTransform"));
            AutoController auto = (AutoController)b.UnitAt(4, 3);
            UIEmptyAutoArrow autoArrow = CombatScene.Get<UIEmptyAutoArrow>(auto, "m_EmptyAutoArrow");
            Assert.False(autoArrow.gameObject.activeInHierarchy);
            b.Tap(b.Squad(1));
            // Five frames after the pilot is selected the empty auto's arrow is up, over the auto
            // itself.
            b.Frames(5);
            Assert.True(autoArrow.gameObject.activeInHierarchy);
            Assert.Equal(HudScene.OnScreen(hud, auto.transform.position), HudScene.Anchor(autoArrow, "m_RectTransform"));

            // The attack's hit, as AttackAction sends it for the selected soldier and enemy.
            b.Tap(b.Squad(0));
            b.Tap(enemy);
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(new UIFeedbackData("6", UIFeedbackType.DAMAGE)));
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_HP_BAR, new ShowHpBarEvent(enemy.m_UnitInfo, 6, false));
            CombatFeedback damage = HudScene.Arrows().m_DamageFeedback;
            Assert.True(damage.gameObject.activeSelf);
            // The value "6" is shown as "-6" for a damage feedback.
            Assert.Equal("-6", damage.m_Text.text);
            b.Frames(1);
            // The number plays over tile (1, 4), the enemy's tile, not over the moved enemy, which
            // now stands one unit to its right.
            Assert.Equal(HudScene.OnScreen(hud, b.Tile(1, 4).transform.position), HudScene.Anchor(damage));
            // By 1.1 s the bar's 0.5 s animation has ended and the feedback has hidden itself.
            b.Seconds(1.1f);
            // The bar ends at the enemy's HP after the 6 damage over its maximum, 0.4 to three
            // decimals.
            Assert.Equal(0.4f, HudScene.HpFill(hud), 3);
            // The human bar keeps the position set in DressCombatHud.
            Assert.Equal(new Vector2(0, 12), HudScene.Anchor((Component)SceneBuilder.Get(hud, "m_CombatHpBar"), "m_HumanBarRectTransform"));
            Assert.False(damage.gameObject.activeSelf);

            // A feedback whose clip lasts two seconds stays up for the whole clip.
            damage.GetComponent<Animator>().SetClipLength(2f);
            // Sent again with the two-second clip: still up at 1.5 s, gone by 2.1 s.
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(new UIFeedbackData("6", UIFeedbackType.DAMAGE)));
            b.Seconds(1.5f);
            Assert.True(damage.gameObject.activeSelf);
            b.Seconds(0.6f);
            Assert.False(damage.gameObject.activeSelf);

            // The menu button's animation enters MenuIn; closing plays MenuOut, whose end restores.
            hud.ShowMenu();
            // One frame after ShowMenu the MenuIn state has hidden the pass-turn and menu buttons
            // and switched off turn input.
            b.Frames(1);
            Assert.False(hud.m_PassTurnGORef.activeSelf);
            Assert.False(hud.m_MenuGORef.activeSelf);
            Assert.False(b.Combat.IsTurnEnabled);
            hud.HideMenu();
            // 1.2 s lets MenuOut's clip finish and the animator leave it through the exit
            // transition added in DressCombatHud.
            b.Seconds(1.2f);
            Assert.True(hud.m_PassTurnGORef.activeSelf);
            Assert.True(hud.m_MenuGORef.activeSelf);
            Assert.True(b.Combat.IsTurnEnabled);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MissCriticalCounterHealRepairAndXpShowTheirTextsAndAPilotHitFillsThePilotsBar()
        {
            LocalizationManager.AddLanguage("English");
            // The miss text is taken from this term.
            LocalizationManager.AddTerm("GeneralUI/txt_miss", "MISS");
            CombatScene.Setup setup = new CombatScene.Setup { Configure = HudScene.DressCombatHud };
            setup.Squad[0] = CombatScene.Soldier();
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Auto("Republic"), 2, 3) { Pilot = CombatScene.Pilot("Republic") });
            CombatScene.Battle b = CombatScene.Start(setup);
            UnitController soldier = b.Squad(0);
            AutoController auto = (AutoController)b.UnitAt(2, 3);
            Transform receiver = b.Tile(2, 3).transform;
            b.Tap(soldier);
            b.Tap(auto);
            UIArrowController arrows = HudScene.Arrows();

            // A damage of "0" shows the translated miss text instead of a number.
            Assert.Equal("MISS", HudScene.Feedback(b, arrows.m_DamageFeedback, "0", UIFeedbackType.DAMAGE, receiver));
            // A critical has its own feedback object but the same minus sign.
            Assert.Equal("-9", HudScene.Feedback(b, arrows.m_CriticalFeedback, "9", UIFeedbackType.CRITICAL, receiver));
            // Counter types play over the soldier, who receives the counter, and reuse the damage
            // and critical objects.
            Assert.Equal("-4", HudScene.Feedback(b, arrows.m_DamageFeedback, "4", UIFeedbackType.COUNTER, soldier.transform));
            Assert.Equal("-5", HudScene.Feedback(b, arrows.m_CriticalFeedback, "5", UIFeedbackType.CRITICAL_COUNTER, soldier.transform));
            // Heal and repair take plus signs and their own objects, over the target's tile.
            Assert.Equal("+3", HudScene.Feedback(b, arrows.m_HealFeedback, "3", UIFeedbackType.HEAL, receiver));
            Assert.Equal("+2", HudScene.Feedback(b, arrows.m_RepairFeedback, "2", UIFeedbackType.REPAIR, receiver));
            // XP feedback adds the "XP" suffix to the amount.
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.UNIT_GAIN_XP, new SimpleEvent(new GainXpData(soldier, 4)));
            Assert.Equal("+4 XP", arrows.m_XpFeedback.m_Text.text);

            UnitInfo pilot = auto.m_UnitInfo.m_PilotInfo;
            int pilotHp = pilot.m_CurrentAttributeSet.m_HpCurrent;
            // The true flag points the bar at the auto's pilot, so the fill is the pilot's HP less
            // 3 over the pilot's maximum.
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_HP_BAR, new ShowHpBarEvent(auto.m_UnitInfo, 3, true));
            b.Seconds(1.1f);
            Assert.Equal((pilotHp - 3) / (float)pilot.m_CurrentAttributeSet.m_HpMax, HudScene.HpFill(b.Hud), 3);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PanelsAndHitNumbersShowWithTheirOptionalPartsLeftOut()
        {
            // The optional parts are removed after DressCombatHud has built them, so the HUD code
            // meets the nulls at run time.
            CombatScene.Setup setup = new CombatScene.Setup();
            setup.Configure = () =>
            {
                // No arrow controller, no pilot group on the enemy inspect panel, no critical label.
                HudScene.DressCombatHud();
                // Each arrow controller goes, taking its feedback objects and arrow pools with it.
                foreach (UIArrowController arrows in Object.FindObjectsOfType<UIArrowController>())
                {
                    Object.DestroyImmediate(arrows.gameObject);
                }
                CombatUIController ui = Object.FindObjectOfType<CombatUIController>();
                // Clearing the detail reference leaves the enemy inspect panel without a pilot
                // group to fill.
                SceneBuilder.Set(SceneBuilder.Get(ui, "m_InspectEnemyInfoUI"), "m_DetailInfo", null);
                // Inactive panels are included so every critical label of the enemy preview is
                // cleared.
                foreach (HPChangeInfoComponent hp in ((Component)SceneBuilder.Get(ui, "m_InteractEnemyInfoUI")).GetComponentsInChildren<HPChangeInfoComponent>(true))
                {
                    SceneBuilder.Set(hp, "m_CriticalPercent", null);
                }
            };
            setup.Squad[0] = CombatScene.Soldier().With(u => u.Stats = new StatusSet(5, 0, 25, 3, 1, 10, 10));
            setup.Enemies.Add(new CombatScene.Enemy(CombatScene.Auto("Republic"), 2, 3) { Pilot = CombatScene.Pilot("Republic"), Target = false });
            CombatScene.Battle b = CombatScene.Start(setup);

            // Tapping the enemy with nothing selected opens the inspect panel.
            b.Tap(b.UnitAt(2, 3));
            Assert.True(((Component)SceneBuilder.Get(b.UI, "m_InspectEnemyInfoUI")).gameObject.activeSelf);
            b.Tap(b.Squad(0));
            b.Tap(b.UnitAt(2, 3));
            // The preview still shows the same HP numbers without its critical label.
            Assert.Equal(new[] { "20", "15" }, HudScene.BeforeAfter(HudScene.Panel(b, "m_InteractEnemyInfoUI", "BaseInfo")));
            // Sending a feedback with no arrow controller in the scene must raise no exception.
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(new UIFeedbackData("6", UIFeedbackType.DAMAGE)));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>
    /// The boot with encyclopedia entries, and a combat HUD built as the combat scene holds it.
    /// </summary>
    public static class HudScene
    {
        /// <summary>
        /// Boots with the given entries in the encyclopedia asset (each with a sprite and the
        /// terms "&lt;id&gt;_title"/"&lt;id&gt;_text"), slot 0 loaded and the menu scene open.
        /// </summary>
        public static EncyclopediaManager BootWithEncyclopedia(params Entries[] ids)
        {
            // Captured from the build callback; the lines after the build rely on it being set.
            GameManager gameManager = null;
            EngineLoop.Build(() =>
            {
                gameManager = Boot.Start();
                EncyclopediaManager manager = gameManager.GetComponent<EncyclopediaManager>();
                Encyclopedia asset = (Encyclopedia)SceneBuilder.Get(manager, "m_Encyclopedia");
                foreach (Entries id in ids)
                {
                    // Each entry's sprite is loaded from Resources by the enum name, which is the
                    // sprite name the screen is checked against.
                    asset.m_Entries.Add(new EncyclopediaEntry
                    {
                        m_Id = id,
                        m_TitleKey = id + "_title",
                        m_ContentKey = id + "_text",
                        m_Image = Resources.Load<Sprite>(id.ToString())
                    });
                }
            });
            // Fails the test if the menu scene is not active within the limit of 30.
            Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SCN_Menu", 30));
            // Loading slot 0 gives unlocks a slot to be saved in; with no slot loaded, slot data
            // reaches no slot file.
            gameManager.m_SaveManager.LoadSlotData(0);
            return gameManager.EncyclopediaManager;
        }

        public static CombatHUDController CreateHud()
        {
            // The result controller goes into a private field and the info button into a public
            // one; both are children of the HUD.
            CombatHUDController hud = SceneBuilder.Create<CombatHUDController>("CombatHUD");
            SceneBuilder.Set(hud, "m_ResultController", SceneBuilder.Create<CombatResultController>("Result", hud.transform));
            hud.m_InfoButtonReference = SceneBuilder.Create<InfoButton>("InfoButton", hud.transform);
            return hud;
        }

        /// <summary>
        /// Run inside the combat scene's build (CombatScene.Setup.Configure): what the HUD's part of
        /// the scene holds besides its wired references. UI objects get RectTransforms, the HP bar
        /// its curve, the HUD's animator its menu states (MenuOut returns to Idle when its clip
        /// ends), the arrow controller its pools and the five feedback texts, and the interaction
        /// panels their HP preview.
        /// </summary>
        public static void DressCombatHud()
        {
            // Runs during the combat scene build, so the lookups find the scene's HUD and combat
            // UI.
            CombatHUDController hud = Object.FindObjectOfType<CombatHUDController>();
            CombatHpBar bar = (CombatHpBar)SceneBuilder.Get(hud, "m_CombatHpBar");
            // The bar gets a RectTransform, so it is laid out as a UI object.
            bar.gameObject.AddComponent<RectTransform>();
            // A linear curve over 0.5 s, so a bar animation is complete well within the 1.1 s the
            // tests wait.
            SceneBuilder.Set(bar, "m_AnimationCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            SceneBuilder.Set(bar, "m_AnimationDuration", 0.5f);
            ((RectTransform)SceneBuilder.Get(bar, "m_HumanBarRectTransform")).anchoredPosition = new Vector2(0, 12);
            Animator animator = hud.GetComponent<Animator>();
            // The state behaviours run when the animator enters MenuIn and MenuOut.
            animator.AddStateBehaviour("MenuIn", ScriptableObject.CreateInstance<MenuInState>());
            animator.AddStateBehaviour("MenuOut", ScriptableObject.CreateInstance<MenuOutState>());
            animator.AddExitTransition("MenuOut", "Idle");

            // The arrow controller and its two pools hang under the HUD, each pool spawning from
            // its own prefab.
            UIArrowController arrows = SceneBuilder.Create<UIArrowController>("UIArrows", hud.transform);
            CombatEmptyAutoArrowController autoArrows = SceneBuilder.Create<CombatEmptyAutoArrowController>("EmptyAutoArrows", arrows.transform);
            SceneBuilder.Set(autoArrows, "m_Prefab", SceneBuilder.Prefab<UIEmptyAutoArrow>("EmptyAutoArrow"));
            SceneBuilder.Set(arrows, "m_EmptyAutoArrowController", autoArrows);
            TargetArrowController targetArrows = SceneBuilder.Create<TargetArrowController>("TargetArrows", arrows.transform);
            SceneBuilder.Set(targetArrows, "m_Prefab", SceneBuilder.Prefab<UITargetArrow>("TargetArrow"));
            SceneBuilder.Set(arrows, "m_TargetArrowController", targetArrows);
            // Five feedback objects, one per kind; counters reuse the damage and critical ones.
            arrows.m_HealFeedback = Feedback("HealFeedback", arrows.transform);
            arrows.m_RepairFeedback = Feedback("RepairFeedback", arrows.transform);
            arrows.m_DamageFeedback = Feedback("DamageFeedback", arrows.transform);
            arrows.m_XpFeedback = Feedback("XpFeedback", arrows.transform);
            arrows.m_CriticalFeedback = Feedback("CriticalFeedback", arrows.transform);

            CombatUIController ui = Object.FindObjectOfType<CombatUIController>();
            // Every action button, active or not, gets a Localize label if it has none.
            foreach (ButtonActionInfoComponent button in ui.GetComponentsInChildren<ButtonActionInfoComponent>(true))
            {
                if (button.GetComponentInChildren<Localize>(true) == null)
                {
                    SceneBuilder.Create<Localize>("Label", button.transform);
                }
            }
            foreach (string panel in new[] { "m_InteractAllyInfoUI", "m_InteractEnemyInfoUI" })
            {
                foreach (GroupInfoUI group in ((Component)SceneBuilder.Get(ui, panel)).GetComponentsInChildren<GroupInfoUI>(true))
                {
                    // Each group of both interaction panels gets an HP preview with colours for
                    // rising, falling and unchanged values.
                    HPChangeInfoComponent hp = SceneBuilder.Add<HPChangeInfoComponent>(group.gameObject);
                    SceneBuilder.Set(hp, "m_UpColor", new Color(0, 1, 0, 1));
                    SceneBuilder.Set(hp, "m_DownColor", new Color(1, 0, 0, 1));
                    SceneBuilder.Set(hp, "m_NeutralColor", Color.white);
                }
            }
        }

        private static CombatFeedback Feedback(string name, Transform parent)
        {
            // Created with a RectTransform, so Anchor can read its anchoredPosition.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return SceneBuilder.Add<CombatFeedback>(go);
        }

        public static UIArrowController Arrows()
        {
            // Returns null once the arrow controller has been destroyed, as in the optional-parts
            // test.
            return Object.FindObjectOfType<UIArrowController>();
        }

        public static Vector2 OnScreen(CombatHUDController hud, Vector3 position)
        {
            // Calls the HUD's own private conversion, so expected positions match whatever mapping
            // the HUD applies.
            return (Vector2)CombatScene.Call(hud, "AdjustPositionToResolution", position);
        }

        public static Vector2 Anchor(Component component, string field = null)
        {
            // With no field the component's own transform is used; either way it must be a
            // RectTransform or the cast throws.
            return ((RectTransform)(field == null ? component.transform : (Component)SceneBuilder.Get(component, field))).anchoredPosition;
        }

        public static float HpFill(CombatHUDController hud)
        {
            CombatHpBar bar = (CombatHpBar)SceneBuilder.Get(hud, "m_CombatHpBar");
            // Reads the private fill of the human bar image, which the tests compare with HP over
            // maximum.
            return ((Image)SceneBuilder.Get(bar, "m_HumanBarImage")).fillAmount;
        }

        /// <summary>
        /// Sends the feedback as the actions send it, then checks it plays over the unit and returns
        /// its text.
        /// </summary>
        public static string Feedback(CombatScene.Battle b, CombatFeedback feedback, string value, UIFeedbackType type, Transform over)
        {
            MessagingManager.Instance.DispatchEvent("GamePlay", CombatEvent.SHOW_FEEDBACK, new SimpleEvent(new UIFeedbackData(value, type)));
            // One frame lets the feedback be placed before its position is checked.
            b.Frames(1);
            Assert.True(feedback.gameObject.activeSelf);
            Assert.Equal(OnScreen(b.Hud, over.position), Anchor(feedback));
            return feedback.m_Text.text;
        }

        /// <summary>The HP preview of the interaction panel's shown group of that name.</summary>
        public static HPChangeInfoComponent Panel(CombatScene.Battle b, string panel, string group)
        {
            // Without the inactive flag only shown groups are searched; the result is null when no
            // group has the name.
            foreach (HPChangeInfoComponent hp in ((Component)SceneBuilder.Get(b.UI, panel)).GetComponentsInChildren<HPChangeInfoComponent>())
            {
                if (hp.name == group)
                {
                    return hp;
                }
            }
            return null;
        }

        public static TextMeshProUGUI Text(Component component, string field)
        {
            return (TextMeshProUGUI)SceneBuilder.Get(component, field);
        }

        public static string[] BeforeAfter(HPChangeInfoComponent hp)
        {
            return new[] { Text(hp, "m_LifeBefore").text, Text(hp, "m_LifeAfter").text };
        }

        public static int[] VisibleEntryButtons(EncyclopediaUI screen)
        {
            List<int> ids = new List<int>();
            // Only active buttons count, in hierarchy order.
            foreach (EncyclopediaMenuButton button in screen.m_ListContainer.GetComponentsInChildren<EncyclopediaMenuButton>())
            {
                ids.Add(button.Id);
            }
            return ids.ToArray();
        }

        public static Button EntryButton(EncyclopediaUI screen, Entries id)
        {
            foreach (EncyclopediaMenuButton button in screen.m_ListContainer.GetComponentsInChildren<EncyclopediaMenuButton>())
            {
                if (button.Id == (int)id)
                {
                    // Returns the list button's private Button; the null below means no list
                    // button has that id.
                    return (Button)SceneBuilder.Get(button, "m_Button");
                }
            }
            return null;
        }
    }
}
