// The scenes of the build, in place of the scene files: the build list (a scene's index is its
// number in AppConfig.Scenes) and each scene's root objects, one line an object:
// "Name #Tag: ComponentType ...". The engine stand-in wires the reference fields that are left.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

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
				"FontManager: FontManager" } },
			{ "GameLoader", new[] {
				"GameLoader: Canvas SmoothGameLoader" } },
			{ "WorldMap", new[] {
				"UIManager #UIManager: Canvas UIManager",
				"UIController: UIController",
				"UITutorialManager: UITutorialManager",
				"MapScroller: TouchCameraControl",
				"KeyListener: InputKeyListener",
				"UserLevel: ProgressBar ExpManager",
				"StaminaBar #StaminaBar: ProgressBar StaminaManager",
				"AchievementBadge: AchievementNotification",
				"SpecialEventsBadge #SpecialEventsBadge: SpecialEventsNotification",
				"LevelComponent: LevelComponent",
				"WorldMapSoundController: WorldMapSoundController" } },
			{ "GamePlay", new[] {
				"GameController: GameplayManager FightResolver GameplayMatchMaker GameplayBackend GameplayScoring LevelResultManager LevelInitializer TestGameplay UnitFactory",
				"Waves: WaveGenerator WavesController",
				"Team #TeamAnimationController: TeamController TeamMover FightDetector TeamAnimationController",
				"GameplayTutorialController: GameplayTutorialController",
				"TeamBoard: TeamBoardController TeamMemberPositioning SlotInteractionController BoardObstacleSpawner",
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
				"GachaSceneController: GachaSceneController",
				"GachaUI: Canvas GachaUIController" } },
		};

		static Dictionary<string, Type> s_Types;

		// The component types of each root object of the scene (the engine's scene-roots callback).
		public static IList<Type[]> RootsOf(string scene)
		{
			string[] lines;
			if (!Roots.TryGetValue(scene, out lines)) return new List<Type[]>();
			return Common.Concat(lines).Select(line => Parse(line).Item3).ToList();
		}

		// Names and tags the root objects as the scene file does; runs when a scene has loaded, before any Start.
		public static void NameRoots(Scene scene, LoadSceneMode mode)
		{
			string[] lines;
			if (!Roots.TryGetValue(scene.name, out lines)) lines = new string[0];
			List<GameObject> roots = EngineHost.Roots.ToList();
			foreach (Tuple<string, string, Type[]> root in Common.Concat(lines).Select(Parse))
			{
				if (root.Item3.Length == 0) continue;
				GameObject go = roots.LastOrDefault(r => r.name == root.Item3[0].Name && r.GetComponent(root.Item3[0]) != null);
				if (go == null) continue;
				roots.Remove(go);
				go.name = root.Item1;
				if (root.Item2 != null) go.tag = root.Item2;
			}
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
