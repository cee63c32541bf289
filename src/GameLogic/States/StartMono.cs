using DataBaseLib;
using UnityEngine;

namespace GameLogic
{
	// the game's start: creates the services and the state machine, then forwards the engine's calls to it
	public class StartMono : MonoBehaviour
	{
		private const string LevelPath = "Levels/";
		private const string ResourcesFolder = "/Resources";

		// set in the scene's inspector: off in a player's build
		public bool CheatEnabled;
		public bool SuperCheatEnabled;

		private StateMachine StateMachine;

		private void Start()
		{
			DontDestroyOnLoad(gameObject);
			var logMessager = new LogMessager();
			var applicationConfig = new ApplicationConfig();
			var settingsManager = new SettingsManager(applicationConfig.DefaultLanguageId, applicationConfig);
			var dataBase = new DataBase(new UnityResourceLoader(string.Empty, logMessager), settingsManager.LanguageId.Value);
			// the levels and the palette are read and written in place: the editor saves them
			var levelLoader = new ResourceFileLoader(Application.dataPath + ResourcesFolder);
			var stateMachineData = new StateMachineData(
				logMessager,
				applicationConfig,
				settingsManager,
				dataBase,
				new LevelDataBase(levelLoader, LevelPath),
				new PaletteData(levelLoader, LevelPath + PaletteData.PaletteFileName),
				new ProfileManager(logMessager, settingsManager, dataBase, new System.Random()),
				new PurchaseManager(),
				new AssetBundleManager(),
				new ResourceReferenceManager(),
				new CursorManager(settingsManager),
				new CheatManager(CheatEnabled, SuperCheatEnabled),
				new WebManager(logMessager),
				new SoundManager(dataBase, settingsManager),
				new FocusManager());
			StateMachine = new StateMachine(stateMachineData);
			StateMachine.SetMainMenuState();
		}

		private void Update()
		{
			StateMachine.OnUpdate(Time.deltaTime);
		}

		private void OnGUI()
		{
			StateMachine.OnGui();
		}

		private void OnApplicationQuit()
		{
			StateMachine.OnApplicationQuit();
		}
	}
}
