// The boot scene as the Unity player would load it: the GameManager's object with its managers and
// their data, and the menu scene with the objects the menu's code looks up.
using Revolution.Game;
using Revolution.Game.Back;
using Revolution.Game.Dialog;
using Revolution.Game.GameLayers;
using Revolution.Game.GameMenu;
using Revolution.Game.GameTalents;
using Revolution.Game.Shop;
using Revolution.Game.Team;
using Revolution.Game.Unit;
using Revolution.UI.GameMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Revolution.Host
{
    public static class Boot
    {
        /// <summary>
        /// Sets both the length of m_SlotsButton and how many buttons are built; with 3 they are
        /// named Slot0, Slot1 and Slot2.
        /// </summary>
        public const int SLOT_BUTTONS = 3;

        /// <summary>
        /// Registers the menu scene and creates the GameManager; the frames that follow open the
        /// menu.
        /// </summary>
        public static GameManager Start()
        {
            // Registered ahead of Build, so the menu scene is known by name once the following
            // frames load it.
            EngineLoop.RegisterScene("SCN_Menu", BuildMenuScene);

            GameManager gameManager = null;
            // gameManager is set only inside this callback, so Start returns null unless Build has
            // run it before returning.
            EngineLoop.Build(() =>
            {
                gameManager = SceneBuilder.Create<GameManager>("GameManager");
                GameObject boot = gameManager.gameObject;
                SceneBuilder.Set(gameManager, "m_RoleLayerManager", Resources.Load<RoleLayerManager>("GameLayers/RoleLayerManager"));
                SceneBuilder.Set(gameManager, "m_TeamLayerManager", Resources.Load<TeamLayerManager>("GameLayers/TeamLayerManager"));
                ((GameObject)SceneBuilder.Get(gameManager, "m_LoadingScreen")).SetActive(false);

                DialogManager dialogs = SceneBuilder.Add<DialogManager>(boot);
                // The subtitle object is created as a child of the boot object.
                SceneBuilder.Set(dialogs, "m_SubtitleController", SceneBuilder.Create<SubtitleController>("Subtitles", boot.transform));

                EncyclopediaManager encyclopedia = SceneBuilder.Add<EncyclopediaManager>(boot);
                // A fresh instance on each boot, not an asset loaded from Resources.
                SceneBuilder.Set(encyclopedia, "m_Encyclopedia", ScriptableObject.CreateInstance<Encyclopedia>());
                EncyclopediaUI encyclopediaUI = SceneBuilder.Prefab<EncyclopediaUI>("EncyclopediaUI");
                // The list button goes under the prefab's own list container and is set before the
                // prefab is handed to the manager.
                encyclopediaUI.m_ListEntryButton = SceneBuilder.Create<EncyclopediaMenuButton>("EncyclopediaButton", encyclopediaUI.m_ListContainer);
                SceneBuilder.Set(encyclopedia, "m_EncyclopediaUIPrefab", encyclopediaUI);

                ShopController shop = SceneBuilder.Add<ShopController>(boot);
                shop.m_UIPurchasePrefab = SceneBuilder.Prefab<UIPurchase>("UIPurchase");

                UnitNameListLibrary names = SceneBuilder.Add<UnitNameListLibrary>(boot);
                SceneBuilder.Set(names, "m_NameList", Resources.Load<UnitNameList>("Units/UnitNameList"));

                SceneBuilder.Add<PlayServiceManager>(boot);
                SceneBuilder.Add<AnalyticsManager>(boot);
                SceneBuilder.Add<FacebookAnalyticsManager>(boot);
                SceneBuilder.Add<SoundManager>(boot);
                SceneBuilder.Add<PoolManager>(boot);
                SceneBuilder.Add<UnitLibrary>(boot);
                SceneBuilder.Add<AdManager>(boot);
                SceneBuilder.Add<TalentLibrary>(boot);
                SceneBuilder.Add<TeamLibrary>(boot);
                SceneBuilder.Add<BackButtonManager>(boot);
            });
            return gameManager;
        }

        /// <summary>
        /// The menu's controller and its save-slot buttons, each button's click wired to its slot.
        /// </summary>
        public static void BuildMenuScene()
        {
            SceneBuilder.Create<MenuController>("MenuController");
            GameSlotController slots = SceneBuilder.Create<GameSlotController>("Slots");
            slots.m_SlotsButton = new SlotButton[SLOT_BUTTONS];
            for (int i = 0; i < SLOT_BUTTONS; i++)
            {
                SlotButton slot = SceneBuilder.Create<SlotButton>("Slot" + i, slots.transform);
                // The method group binds to this iteration's slot, so each button calls its own
                // slot's SlotSelected.
                slot.gameObject.AddComponent<Button>().onClick.AddListener(slot.SlotSelected);
                slots.m_SlotsButton[i] = slot;
            }
        }
    }
}
