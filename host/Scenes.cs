// The scenes of the build, in place of the scene files: the build list (a scene's index is its
// number in AppConfig.Scenes), each scene's root objects, one line an object ("Name #Tag:
// ComponentType ..."; "Root/Name" puts it under an earlier root, "Name @Layer" sets its layer),
// and the values the scene gives their fields ("Name/ComponentType.field", JSON as in a view's
// "fields"). The engine stand-in wires the reference fields that are left.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Holds the scene data in code. RootsOf and SetUp both walk Lines(scene) in the same order, so
	/// the engine's roots for a scene are matched to their lines by position alone. SetUp then
	/// names, tags, layers and parents each root and applies the matching entries of Values.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// A scene's build index is its index in this array, and an empty string marks an index
		/// with no scene. Boot.Start loads InBuild[0] first, and RunBoot in Program treats
		/// InBuild[0], "GameLoader" (index 11) and "" as loader scenes it keeps running through.
		/// </summary>
		public static readonly string[] InBuild = { "PreGameLoader", "", "", "WorldMap", "GamePlay", "Gacha", "", "", "", "", "", "GameLoader" };

		/// <summary>
		/// These lines come before each listed scene's own lines. A scene that has a line with the
		/// same name drops the common one: GamePlay lists its own "Main Camera", so it gets only
		/// the common EventSystem, at position 0.
		/// </summary>
		static readonly string[] Common = { "Main Camera: Camera AudioListener", "EventSystem: EventSystem" };

		/// <summary>
		/// Each scene's lines, in the order the engine gets their types. A "Parent/Name" line must
		/// come after the line that gives its parent that name, because SetUp looks the parent up
		/// by its current name. For example, "InboxButton/pendingMessageUI" is renamed
		/// "pendingMessageUI" before "pendingMessageUI/pendingMessagesText" looks for it. Names may
		/// not contain ':' or '#', since Parse splits on them.
		/// </summary>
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
				"LobbyManager: LobbyManager",
				"SettingsButton: Image Button",
				"AchievementsButton: Image Button",
				"FriendsButton: Image Button",
				"EquipmentButton: Image Button",
				"InboxButton: Image Button MessageUIManager",
				"InboxButton/pendingMessageUI: Image",
				"pendingMessageUI/pendingMessagesText: Text",
				"LeaderboardButton: Image Button",
				"SpecialEventsButton: Image Button",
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
				"AchievementBadge/notificationBackground: Image",
				"notificationBackground/notificationText: Text",
				"SpecialEventsBadge #SpecialEventsBadge: SpecialEventsNotification",
				"LevelComponent: LevelComponent",
				"selectLevelButton: Button LevelEvent WorldMapFriendManager",
				"Level 1-2: Button LevelEvent WorldMapFriendManager",
				"Level 1-3: Button LevelEvent WorldMapFriendManager",
				"WorldMapSoundController: WorldMapSoundController",
				"BalanceService: BalanceService",
				"ClanMessagesFeedbackEmiter: ClanMessagesFeedbackEmiter",
				"ClanButton: Image Button ClanUIManager" } },
			{ "GamePlay", new[] {
				"Main Camera: Camera AudioListener GameplayCameraController",
				"GameplayStartCameraManager: GameplayStartCameraManager GameplayStartCameraController",
				"GameController: GameplayManager FightResolver GameplayMatchMaker GameplayBackend GameplayScoring LevelResultManager LevelInitializer TestGameplay UnitFactory",
				"Waves: WaveGenerator WavesController BerserkController",
				"Team #TeamAnimationController: TeamController TeamMover FightDetector TeamAnimationController BoxCollider Rigidbody",
				"GameplayTutorialController: GameplayTutorialController GameplayTutorialMessage GameplayTutorialDragCue GameplayTutorialFightCue GameplayTutorialWaitForNextWave GameplayTutorialWaitForEnding GameplayTutorialResumeEnding GameplayTutorialFinishTutorial GameplayTutorialGoToWorldmap GameplayTutorialX2Cue GameplayTutorialWait GameplayTutorialImageMessage GameplayTutorialConversation GameplayTutorialHoldPortrait GameplayTutorialHeroActiveAbility GameplayTutorialBlockActiveAbility GameplayTutorialDisableFeatures GameplayTutorialWaitForCharacterAction GameplayTutorialResumeCharacterActions",
				"Team/CameraAnchor: Transform",
				"Team/TeamBoard @Slots: TeamBoard TeamBoardController TeamMemberPositioning SlotInteractionController BoardObstacleSpawner BoxCollider",
				"TimeStopController: TimeStopController",
				"GameplayUI: Canvas GameplayUIController InputKeyListener MainDialogsSet",
				"GameplayUI/bossChest: ChestRewardUIController FxChestCounter Text",
				"GameplayUI/normalChest: ChestRewardUIController FxChestCounter Text",
				"GameplayUI/valueChest: ChestRewardUIController FxChestCounter Text",
				"TeamAbilityController: TeamAbilityController Animator",
				"AbilityController: AbilityController",
				"AbilityEffectFactory: AbilityEffectFactory",
				"EffectController: EffectController GameplaySoundController DeadEffectSpawner HPChangedEffectSpawner ElementAbilityEffectController GraveSpawner",
				"CastAbilityView: CastAbilityView",
				"SpecialAttackSceneController: SpecialAttackSceneController",
				"SpecialAttackMelee: SpecialAttackSceneSetting Camera Animator",
				"SpecialAttackMelee/attacker: Transform",
				"SpecialAttackMelee/target1: Transform",
				"SpecialAttackMelee/target2: Transform",
				"SpecialAttackMelee/target3: Transform",
				"EnvironmentController: EnvironmentController EnvironmentMover",
				"ChestDropController: ChestDropController",
				"SkillSelectAI: SkillSelectAI",
				"WaveSweeper: WaveSweeper",
				"CollectibleSpawner: CollectibleSpawner",
				"AutoCombat: AutoCombatBot AutoCombatUIManager",
				"AttackButtonController: AttackButtonController",
				"AttackButton: Image Button",
				"X2ButtonController: X2ButtonController",
				"X2Button: Image Button",
				"AutoButton: Image Button ToggleButtonWithoutCheck",
				"PauseButton: Image Button",
				"InstantWinButton: Image Button",
				"InstantLoseButton: Image Button",
				"PlaytestBot: PlaytestBot",
				"GameplayEndCameraManager: GameplayEndCameraManager",
				"RemainingChestCollector: RemainingChestCollector",
				"ReferenceHolder: ReferenceHolder",
				"CameraShake: CameraShake" } },
			{ "Gacha", new[] {
				"GachaSceneController: GachaSceneController Animator",
				"GachaUI: Canvas GachaUIController" } },
		};

		/// <summary>
		/// Keys are "ObjectName/ComponentType.field", with the object's final name after any parent
		/// path is cut off ("CameraAnchor/...", not "Team/CameraAnchor/..."). The dictionary is
		/// static and matched by name in whatever scene loads. An entry such as "Main
		/// Camera/GameplayCameraController..." therefore also meets the common camera of other
		/// scenes, where GetComponent finds nothing and the entry is skipped. Boot.Start writes the
		/// SocketIO and LobbyManager port entries here before the first scene loads.
		/// </summary>
		internal static readonly Dictionary<string, string> Values = new Dictionary<string, string>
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
			{ "InboxButton/Button.onClick", """[ { "target": "#InboxButton", "method": "OpenMessageTabDialog" } ]""" },
			{ "LeaderboardButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowLeaderBoard" } ]""" },
			{ "SpecialEventsButton/Button.onClick", """[ { "target": "#UIManager", "method": "ShowSpecialEvents" } ]""" },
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
			{ "Level 1-2/RectTransform.position", "[4, 0, 3]" },
			{ "Level 1-3/RectTransform.position", "[8, 0, 6]" },
			{ "selectLevelButton/WorldMapFriendManager.friendIcon", "\"@FriendIcon\"" },
			{ "Level 1-2/WorldMapFriendManager.friendIcon", "\"@FriendIcon\"" },
			{ "Level 1-3/WorldMapFriendManager.friendIcon", "\"@FriendIcon\"" },
			{ "LevelComponent/LevelComponent.friendIconOffset", "[0, 1, 0]" },
			{ "ClanButton/Button.onClick", """[ { "target": "#ClanButton", "method": "OpenClanWindow" } ]""" },
			{ "GameController/UnitFactory.opponentPrefab", "\"@OpponentUnit\"" },
			{ "GameController/UnitFactory.warCryPrefab", "null" },
			{ "GameController/UnitFactory.pickupFxPrefabs", "\"@FxSelfDestroy\"" },
			{ "GameController/UnitFactory.animatedChestPrefab", "\"@AnimatedChest\"" },
			{ "GameController/UnitFactory.staticChestPrefabs", """[ { "chestType": 0, "prefab": "@StaticChest" }, { "chestType": 1, "prefab": "@StaticChest" }, { "chestType": 2, "prefab": "@StaticChest" }, { "chestType": 3, "prefab": "@StaticChest" }, { "chestType": 4, "prefab": "@StaticChest" }, { "chestType": 5, "prefab": "@StaticChest" }, { "chestType": 6, "prefab": "@StaticChest" }, { "chestType": 7, "prefab": "@StaticChest" } ]""" },
			{ "GameController/UnitFactory.FXBossFire", "\"@FxBossAura\"" },
			{ "GameController/UnitFactory.FXBossWater", "\"@FxBossAura\"" },
			{ "GameController/UnitFactory.FXBossWind", "\"@FxBossAura\"" },
			{ "SpecialAttackSceneController/SpecialAttackSceneController.sceneSettings", """[ { "type": 0, "sceneSetting": "#SpecialAttackMelee" } ]""" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.camera", "\"#SpecialAttackMelee\"" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.sceneAnimator", "\"#SpecialAttackMelee\"" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.attackerContainer", "\"#SpecialAttackMelee/attacker\"" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.targetContainers", """[ "#SpecialAttackMelee/target1", "#SpecialAttackMelee/target2", "#SpecialAttackMelee/target3" ]""" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.specialAttackAnimations", "[ \"SpecialAttack\" ]" },
			{ "SpecialAttackMelee/SpecialAttackSceneSetting.runBack", "true" },
			{ "EffectController/DeadEffectSpawner.particlePrefab", "\"@FxSelfDestroy\"" },
			{ "GameplayStartCameraManager/GameplayStartCameraManager.startCameraControllers", "[ \"#GameplayStartCameraManager\" ]" },
			{ "GameplayStartCameraManager/GameplayStartCameraController.distance", "20" },
			{ "GameplayStartCameraManager/GameplayStartCameraController.animState", "\"Start\"" },
			{ "GameplayUI/GameplayUIController.coopGameplayController", "null" },
			{ "GameplayUI/MainDialogsSet.deleteCanvasAfterClosingAllDialog", "false" },
			{ "GameplayUI/MainDialogsSet.dialogsBackground", "null" },
			{ "AbilityController/AbilityController.activationEffectController", "null" },
			{ "AbilityController/AbilityController.activeAbilityPanel", "\"#TeamAbilityController\"" },
			{ "Waves/WaveGenerator.wavePrefab", "\"@Wave\"" },
			{ "GameplayTutorialController/GameplayTutorialController.fightButton", "\"#AttackButton\"" },
			{ "GameplayTutorialController/GameplayTutorialController.pauseButton", "\"#PauseButton\"" },
			{ "GameplayTutorialController/GameplayTutorialController.x2Button", "\"#X2Button\"" },
			{ "GameplayTutorialController/GameplayTutorialController.autoButton", "\"#AutoButton\"" },
			{ "GameplayUI/GameplayUIController.attackButton", "\"#AttackButton\"" },
			{ "GameplayUI/GameplayUIController.pauseButton", "\"#PauseButton\"" },
			{ "GameplayUI/GameplayUIController.autoCombat", "\"#AutoButton\"" },
			{ "AttackButtonController/AttackButtonController.attackButton", "\"#AttackButton\"" },
			{ "X2ButtonController/X2ButtonController.button", "\"#X2Button\"" },
			{ "X2Button/Button.onClick", """[ { "target": "#X2ButtonController", "method": "ToggleSpeedUp" } ]""" },
			{ "AutoCombat/AutoCombatUIManager.autocombatButton", "\"#AutoButton\"" },
			{ "AutoButton/Button.onClick", """[ { "target": "#AutoCombat", "method": "ChangeCombatMode" } ]""" },
			{ "GameplayUI/GameplayUIController.instantWinButton", "\"#InstantWinButton\"" },
			{ "GameplayUI/GameplayUIController.instantLoseButton", "\"#InstantLoseButton\"" },
			{ "InstantWinButton/Button.onClick", """[ { "target": "#GameController", "method": "OnInstantWin" } ]""" },
			{ "InstantLoseButton/Button.onClick", """[ { "target": "#GameController", "method": "OnInstantLose" } ]""" },
			{ "PauseButton/Button.onClick", """[ { "target": "#GameplayUI", "method": "OnPauseButton" } ]""" },
			{ "Main Camera/GameplayCameraController.runningTransform", "\"#Team/CameraAnchor\"" },
			{ "Main Camera/GameplayCameraController.positioningTransform", "\"#Team/CameraAnchor\"" },
			{ "Main Camera/GameplayCameraController.fightingTransform", "\"#Team/CameraAnchor\"" },
			{ "CameraAnchor/Transform.localPosition", "[0, 9, -5]" },
			{ "CameraAnchor/Transform.localEulerAngles", "[60, 0, 0]" },
			{ "Team/BoxCollider.isTrigger", "true" },
			{ "Team/Rigidbody.isKinematic", "true" },
			{ "TeamBoard/TeamBoard.slotPrefab", "\"@UnitSlot\"" },
			{ "TeamBoard/BoxCollider.center", "[-2.5, 0, -2.5]" },
			{ "TeamBoard/BoxCollider.size", "[6, 0.2, 6]" },
		};

		/// <summary>
		/// Maps a component class's simple name to its type. It is filled on the first Find call
		/// and kept for the rest of the process.
		/// </summary>
		static Dictionary<string, Type> s_Types;

		// The component types of each root object of the scene (the engine's scene-roots callback).
		public static IList<Type[]> RootsOf(string scene)
		{
			return Lines(scene).Select(line => Parse(line).Item3).ToList();
		}

		// Names, tags and sets the new root objects as the scene file does, before the engine wires them.
		public static void SetUp(string scene, IList<GameObject> roots)
		{
			// Holds the objects given a line, in line order. Values are applied to these only
			// after the loop.
			List<GameObject> named = new List<GameObject>();
			// Roots are taken one by one as lines are read. A line is matched to the next unused
			// root, not to a root carrying its name.
			IEnumerator<GameObject> next = roots.GetEnumerator();
			foreach (string line in Lines(scene))
			{
				Tuple<string, string, Type[]> root = Parse(line);
				// A line whose types all failed to resolve takes no root here. Once the roots run
				// out, the remaining lines are skipped.
				if (root.Item3.Length == 0 || !next.MoveNext()) continue;
				GameObject go = next.Current;
				go.name = root.Item1;
				// Only a layer suffix with something before it counts. For "Team/TeamBoard
				// @Slots", the layer name "Slots" goes through LayerMask.NameToLayer and the name
				// becomes "Team/TeamBoard". The suffix is removed before the slash split, so it
				// never ends up in the parent lookup.
				int at = go.name.IndexOf(" @", StringComparison.Ordinal);
				if (at > 0)
				{
					go.layer = LayerMask.NameToLayer(go.name.Substring(at + 2).Trim());
					go.name = go.name.Substring(0, at);
				}
				// The last slash splits parent from name: "Team/TeamBoard" gives parent "Team" and
				// name "TeamBoard".
				int slash = go.name.LastIndexOf('/');
				if (slash > 0)
				{
					// SetParent with false keeps the child's local position, rotation and scale
					// relative to the new parent. First throws if no root has that name yet, so
					// parent lines must come first.
					go.transform.SetParent(roots.First(r => r.name == go.name.Substring(0, slash)).transform, false);
					go.name = go.name.Substring(slash + 1);
				}
				// The tag comes from the text after '#' in the line's head. Lines without '#' keep
				// the tag the engine gave.
				if (root.Item2 != null) go.tag = root.Item2;
				named.Add(go);
			}
			// Values come once every object has its name, so that a reference may point at any of them.
			foreach (GameObject go in named)
				foreach (KeyValuePair<string, string> value in Values.Where(v => v.Key.StartsWith(go.name + "/", StringComparison.Ordinal)))
				{
					// "Transform.localPosition" splits into the component name "Transform" and the
					// field "localPosition". Neither part may contain a dot. Matching on name +
					// "/" keeps "TeamBoard/..." from being taken as a value for "Team".
					string[] field = value.Key.Substring(go.name.Length + 1).Split('.');
					// When the object has no component of that type, c is null and the value is
					// skipped.
					Component c = go.GetComponent(Find(field[0]));
					if (c != null) EngineHost.SetField(c, field[1], value.Value);
				}
		}

		/// <summary>
		/// Lists the common lines still needed, then the scene's own lines. This order is shared by
		/// RootsOf and SetUp.
		/// </summary>
		static IEnumerable<string> Lines(string scene)
		{
			string[] lines;
			// A scene without a Roots entry, such as the empty names in InBuild, gets no lines at
			// all, not even the common camera and EventSystem.
			if (!Roots.TryGetValue(scene, out lines)) return Enumerable.Empty<string>();
			// A scene that lists an object of the common ones (its own camera) goes without the common one.
			return Common.Where(c => !lines.Any(l => Parse(l).Item1 == Parse(c).Item1)).Concat(lines);
		}

		static Tuple<string, string, Type[]> Parse(string line)
		{
			string[] parts = line.Split(':');
			string[] head = parts[0].Split('#');
			string tag = head.Length > 1 ? head[1].Trim() : null;
			// Type names are separated by spaces, with empty entries dropped. Unknown names are
			// removed here rather than failing the line.
			Type[] types = parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Find).Where(t => t != null).ToArray();
			return Tuple.Create(head[0].Trim(), tag, types);
		}

		static Type Find(string name)
		{
			// Built once from the assemblies of AppConfig and GameObject, taking only concrete
			// Component subclasses. If both types sit in one assembly, the ContainsKey check
			// absorbs the second pass.
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, Type>();
				// When two classes share a simple name, the first one met in GetTypes order is
				// kept and the other cannot be reached by name.
				foreach (Type t in new[] { typeof(AppConfig), typeof(GameObject) }.SelectMany(a => a.Assembly.GetTypes()))
					if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
			}
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			// Lines and RootsOf parse the same lines again on every call. A missing name is
			// therefore warned about each time it is parsed, not just once.
			Debug.LogWarning("Host: no component " + name + " in the build; its scene object goes without it");
			return null;
		}
	}
}
