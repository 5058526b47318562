// The scenes of the build, in place of the scene files: the build list (a scene's index is its
// number in AppConfig.Scenes), each scene's root objects, one line an object ("Name #Tag:
// ComponentType ..."), and the values the scene gives their fields ("Name/ComponentType.field",
// JSON as in a view's "fields"). The engine stand-in wires the reference fields that are left.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameHost
{
	public static class Scenes
	{
		public static readonly string[] InBuild = { "PreGameLoader", "", "", "WorldMap", "GamePlay", "Gacha", "", "", "", "", "", "GameLoader" };

		static readonly string[] Common = { "Main Camera: Camera AudioListener", "EventSystem: EventSystem" };

		static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
		{
			{ "PreGameLoader", new[] {
				"AssetDownloadSceneManager: AssetDownloadSceneManager",
				"FontManager: FontManager",
				"SpriteColorManager: SpriteColorManager" } },
			{ "GameLoader", new[] {
				"GameLoader: Canvas SmoothGameLoader" } },
			{ "WorldMap", new[] {
				"UIManager #UIManager: Canvas UIManager",
				"charactersButton: Image Button",
				"gachaButton: Image Button",
				"UIController: UIController",
				"topBars: RectTransform UIAnimationEventHandler AnimationMoveOutController",
				"topMenu: RectTransform AnimationMoveOutController",
				"bottomMenu: RectTransform UIAnimationEventHandler AnimationMoveOutController",
				"bodyBlock: RectTransform",
				"SocketIO: SocketIOComponent",
				"SettingsButton: Image Button",
				"AchievementsButton: Image Button",
				"FriendsButton: Image Button",
				"EquipmentButton: Image Button",
				"InboxButton: Image Button",
				"LeaderboardButton: Image Button",
				"SpecialEventsButton: Image Button",
				"PlayModeButton: Image Button",
				"DailyRewardButton: Image Button",
				"PromotionPackButton: Image Button",
				"MilestoneButton: Image Button",
				"GemsButton: Image Button",
				"CoinsButton: Image Button",
				"StaminaButton: Image Button",
				"UITutorialManager: UITutorialManager",
				"WorldMapTutorials: WorldMapSelectLevelTutorial WorldMapSelectCharacterTutorial SetTeammateWorldMapClickCharMenu UpgradeCharacter0TutorialWorldMap SummonButtonTutorial FinishTutorial",
				"MapScroller: TouchCameraControl",
				"KeyListener: InputKeyListener",
				"UserLevel: ProgressBar ExpManager",
				"StaminaBar #StaminaBar: ProgressBar StaminaManager",
				"AchievementBadge: AchievementNotification",
				"SpecialEventsBadge #SpecialEventsBadge: SpecialEventsNotification",
				"LevelComponent: LevelComponent",
				"selectLevelButton: Button LevelEvent",
				"Level 1-2: Button LevelEvent",
				"Level 1-3: Button LevelEvent",
				"WorldMapSoundController: WorldMapSoundController",
				"BalanceService: BalanceService" } },
			{ "GamePlay", new[] {
				"GameController: GameplayManager FightResolver GameplayMatchMaker GameplayBackend GameplayScoring LevelResultManager LevelInitializer TestGameplay UnitFactory",
				"Waves: WaveGenerator WavesController",
				"Team #TeamAnimationController: TeamController TeamMover FightDetector TeamAnimationController",
				"GameplayTutorialController: GameplayTutorialController",
				"TeamBoard: TeamBoard TeamBoardController TeamMemberPositioning SlotInteractionController BoardObstacleSpawner",
				"TimeStopController: TimeStopController",
				"GameplayUI: Canvas GameplayUIController InputKeyListener MainDialogsSet",
				"AbilityController: AbilityController",
				"AbilityEffectFactory: AbilityEffectFactory",
				"TeamAbilityController: TeamAbilityController",
				"EffectController: EffectController GameplaySoundController DeadEffectSpawner HPChangedEffectSpawner ElementAbilityEffectController",
				"CastAbilityView: CastAbilityView",
				"SpecialAttackSceneController: SpecialAttackSceneController",
				"EnvironmentController: EnvironmentController",
				"ChestDropController: ChestDropController",
				"SkillSelectAI: SkillSelectAI",
				"WaveSweeper: WaveSweeper",
				"CollectibleSpawner: CollectibleSpawner",
				"AutoCombat: AutoCombatBot AutoCombatUIManager",
				"AttackButtonController: AttackButtonController",
				"X2ButtonController: X2ButtonController",
				"PlaytestBot: PlaytestBot",
				"GameplayStartCameraManager: GameplayStartCameraManager",
				"GameplayEndCameraManager: GameplayEndCameraManager",
				"RemainingChestCollector: RemainingChestCollector",
				"BerserkController: BerserkController" } },
			{ "Gacha", new[] {
				"GachaSceneController: GachaSceneController Animator",
				"GachaUI: Canvas GachaUIController" } },
		};

		static readonly Dictionary<string, string> Values = new Dictionary<string, string>
		{
			{ "FontManager/FontManager.fontObjects", """
				[ { "language": "English", "font": "Fonts/en_us", "sizeMultiplier": 1 },
				  { "language": "Thai", "font": "Fonts/th_th", "sizeMultiplier": 1 },
				  { "language": "Spanish", "font": "Fonts/es_mx", "sizeMultiplier": 1 },
				  { "language": "Indonesian", "font": "Fonts/id_id", "sizeMultiplier": 1 },
				  { "language": "Vietnamese", "font": "Fonts/vi_vi", "sizeMultiplier": 1 } ]
				""" },
			{ "SettingsButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowSettings" } ]""" },
			{ "AchievementsButton/Button.onClick", """[ { "target": "#UIManager", "method": "OpenAchievement" } ]""" },
			{ "FriendsButton/Button.onClick", """[ { "target": "#UIManager", "method": "OpenFriends" } ]""" },
			{ "EquipmentButton/Button.onClick", """[ { "target": "#UIManager", "method": "OpenEquipmentInventory" } ]""" },
			{ "InboxButton/Button.onClick", """[ { "target": "#UIManager", "method": "OpenMessageDialog" } ]""" },
			{ "LeaderboardButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowLeaderBoard" } ]""" },
			{ "SpecialEventsButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowSpecialEvents" } ]""" },
			{ "PlayModeButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowSelectLevelModeDialog" } ]""" },
			{ "DailyRewardButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowDailyReward" } ]""" },
			{ "PromotionPackButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowPromotionPack" } ]""" },
			{ "MilestoneButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowTopupMilestone" } ]""" },
			{ "GemsButton/Button.onClick", """[ { "target": "#UIManager", "method": "OnButtonShowIAPDialogGems" } ]""" },
			{ "CoinsButton/Button.onClick", """[ { "target": "#UIManager", "method": "OnButtonShowIAPDialogCoins" } ]""" },
			{ "StaminaButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowStaminaRefillOnWorldMap" } ]""" },
			{ "WorldMapTutorials/WorldMapSelectCharacterTutorial.selectCharactersButton", "\"#charactersButton\"" },
			{ "WorldMapTutorials/SetTeammateWorldMapClickCharMenu.selectCharactersButton", "\"#charactersButton\"" },
			{ "WorldMapTutorials/UpgradeCharacter0TutorialWorldMap.selectCharactersButton", "\"#charactersButton\"" },
			{ "WorldMapTutorials/SummonButtonTutorial.selectSummonButton", "\"#gachaButton\"" },
			{ "GachaSceneController/Animator.states", """[ { "name": "Rotate", "events": [ { "function": "UpdateModel" } ] } ]""" },
			{ "GachaUI/GachaUIController.elementIconSprites", """
				[ { "element": "Fire", "sprite": "element_fire", "elementEffect": "@GachaElementEffect" },
				  { "element": "Water", "sprite": "element_water", "elementEffect": "@GachaElementEffect" },
				  { "element": "Wood", "sprite": "element_wood", "elementEffect": "@GachaElementEffect" } ]
				""" },
			{ "SpriteColorManager/SpriteColorManager.statTextColor", "[ [1, 1, 1, 1], [1, 0, 0, 1], [0, 1, 0, 1] ]" },
			{ "selectLevelButton/LevelEvent.levelIndex", "1" },
			{ "Level 1-2/LevelEvent.levelIndex", "2" },
			{ "Level 1-3/LevelEvent.levelIndex", "3" },
		};

		static Dictionary<string, Type> s_Types;

		// The component types of each root object of the scene (the engine's scene-roots callback).
		public static IList<Type[]> RootsOf(string scene)
		{
			return Lines(scene).Select(line => Parse(line).Item3).ToList();
		}

		// Names, tags and sets the new root objects as the scene file does, before the engine wires them.
		public static void SetUp(string scene, IList<GameObject> roots)
		{
			IEnumerator<GameObject> next = roots.GetEnumerator();
			foreach (string line in Lines(scene))
			{
				Tuple<string, string, Type[]> root = Parse(line);
				if (root.Item3.Length == 0 || !next.MoveNext()) continue;
				GameObject go = next.Current;
				go.name = root.Item1;
				if (root.Item2 != null) go.tag = root.Item2;
				foreach (KeyValuePair<string, string> value in Values.Where(v => v.Key.StartsWith(go.name + "/", StringComparison.Ordinal)))
				{
					string[] field = value.Key.Substring(go.name.Length + 1).Split('.');
					Component c = go.GetComponent(Find(field[0]));
					if (c != null) EngineHost.SetField(c, field[1], value.Value);
				}
			}
		}

		static IEnumerable<string> Lines(string scene)
		{
			string[] lines;
			return Roots.TryGetValue(scene, out lines) ? Common.Concat(lines) : Enumerable.Empty<string>();
		}

		static Tuple<string, string, Type[]> Parse(string line)
		{
			string[] parts = line.Split(':');
			string[] head = parts[0].Split('#');
			string tag = head.Length > 1 ? head[1].Trim() : null;
			Type[] types = parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Find).Where(t => t != null).ToArray();
			return Tuple.Create(head[0].Trim(), tag, types);
		}

		static Type Find(string name)
		{
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, Type>();
				foreach (Type t in new[] { typeof(AppConfig), typeof(GameObject) }.SelectMany(a => a.Assembly.GetTypes()))
					if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
			}
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			Debug.LogWarning("Host: no component " + name + " in the build; its scene object goes without it");
			return null;
		}
	}
}
