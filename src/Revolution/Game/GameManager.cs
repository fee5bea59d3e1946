using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TortaRia.Core.GenericStateMachine;
using Revolution.Game.Back;
using Revolution.Game.Cinematics;
using Revolution.Game.Dialog;
using Revolution.Game.GameLayers;
using Revolution.Game.GameMenu;
using Revolution.Game.GameTalents;
using Revolution.Game.Map;
using Revolution.Game.SaveSystem;
using Revolution.Game.Shop;
using Revolution.Game.Team;
using Revolution.Game.Unit;

namespace Revolution.Game
{
    /// <summary>
    /// The first object of the game. It lives across every scene, holds the managers that the
    /// scenes share and runs the menu-flow states (Menu, MissionSelection, Deploy, Combat). Its
    /// managers are components on its own object or its children; the layer sets and map materials
    /// are assets set in the boot scene.
    /// </summary>
    public class GameManager : GameEntity
    {
        public static GameManager Instance { get; private set; }

        [SerializeField]
        private RoleLayerManager m_RoleLayerManager;

        [SerializeField]
        private TeamLayerManager m_TeamLayerManager;

        public MapDisplayMaterialsData[] m_MapDisplayMaterials;

        [Header("Loading screen")]
        [SerializeField]
        private GameObject m_LoadingScreen;

        [SerializeField]
        private Image m_LoadingBar;

        /// <summary>
        /// Set while the AI deploys its units, so unit facades skip their deploy feedback.
        /// </summary>
        [HideInInspector]
        public bool m_IsDeploying;

        public SaveManager m_SaveManager;

        #region Managers

        public SaveManager SaveManager { get { return m_SaveManager; } }
        public RoleLayerManager RoleLayerManager { get { return m_RoleLayerManager; } }
        public TeamLayerManager TeamLayerManager { get { return m_TeamLayerManager; } }
        public DialogManager DialogManager { get; private set; }
        public CinematicController Cinematic { get; set; }
        public PlayServiceManager PlayService { get; private set; }
        public AnalyticsManager Analytics { get; private set; }
        public FacebookAnalyticsManager FacebookManager { get; private set; }
        public EncyclopediaManager EncyclopediaManager { get; private set; }
        public SoundManager SoundManager { get; private set; }
        public PoolManager PoolManager { get; private set; }
        public ShopController ShopController { get; private set; }
        public UnitLibrary UnitLibrary { get; private set; }
        public AdManager AdManager { get; private set; }
        public TalentLibrary TalentLibrary { get; private set; }
        public UnitNameListLibrary UnitNameListLibrary { get; private set; }
        public TeamLibrary TeamLibrary { get; private set; }
        public BackButtonManager BackButton { get; private set; }

        #endregion

        /// <summary>
        /// A second GameManager (the boot scene loaded again) removes itself. The managers are
        /// components of this object or its children; the saves, the dialogs, the shop and the
        /// name lists are loaded before the menu opens.
        /// </summary>
        public override void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
            base.Awake();

            DialogManager = GetComponentInChildren<DialogManager>(true);
            PlayService = GetComponentInChildren<PlayServiceManager>(true);
            Analytics = GetComponentInChildren<AnalyticsManager>(true);
            FacebookManager = GetComponentInChildren<FacebookAnalyticsManager>(true);
            EncyclopediaManager = GetComponentInChildren<EncyclopediaManager>(true);
            SoundManager = GetComponentInChildren<SoundManager>(true);
            PoolManager = GetComponentInChildren<PoolManager>(true);
            ShopController = GetComponentInChildren<ShopController>(true);
            UnitLibrary = GetComponentInChildren<UnitLibrary>(true);
            AdManager = GetComponentInChildren<AdManager>(true);
            TalentLibrary = GetComponentInChildren<TalentLibrary>(true);
            UnitNameListLibrary = GetComponentInChildren<UnitNameListLibrary>(true);
            TeamLibrary = GetComponentInChildren<TeamLibrary>(true);
            BackButton = GetComponentInChildren<BackButtonManager>(true);

            m_SaveManager = new SaveManager();
            m_SaveManager.Init();
            DialogManager.Init();
            ShopController.Init();
            EncyclopediaManager.Init();
            UnitNameListLibrary.Init(m_RoleLayerManager.NameToLayer("Rebel"));

            ChangeState(new Menu());
        }

        public void ChangeState(State state)
        {
            SetState(state);
        }

        #region Scenes

        public void LoadScene(string sceneName, Action onLoaded)
        {
            LoadScene(sceneName, null, onLoaded);
        }

        /// <summary>
        /// Loads the scene in the background, reporting its progress each frame, and calls
        /// onLoaded once its objects exist.
        /// </summary>
        public void LoadScene(string sceneName, Action<float> onProgress, Action onLoaded)
        {
            StartCoroutine(LoadSceneRoutine(sceneName, onProgress, onLoaded));
        }

        private IEnumerator LoadSceneRoutine(string sceneName, Action<float> onProgress, Action onLoaded)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);

            while (!operation.isDone)
            {
                if (onProgress != null)
                {
                    onProgress(operation.progress);
                }
                yield return null;
            }

            if (onProgress != null)
            {
                onProgress(1f);
            }

            if (onLoaded != null)
            {
                onLoaded();
            }
        }

        public void ShowLoading()
        {
            UpdateLoading(0f);
            m_LoadingScreen.SetActive(true);
        }

        public void UpdateLoading(float progress)
        {
            m_LoadingBar.fillAmount = progress;
        }

        public void HideLoading()
        {
            m_LoadingScreen.SetActive(false);
        }

        #endregion
    }
}
