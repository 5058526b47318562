/*
 * Runs a battle round as a cycle of fight states: PlayerAction, OpponentDying, OpponentAction,
 * PlayerDying, ApplyStatusEffect, FightingEnded, then NonFighting. Entering the gameplay Fighting
 * state starts the cycle. Each transition goes through SetState, which defers the change and then
 * raises OnFightStateChanged; this resolver's own handler, ResolveFightState, does that state's
 * work. In both action states, every unit is prepared and resolved, and the state advances only
 * once ReportUnitFightResolved has emptied resolvingUnits. resolveBlockingUnits holds back the
 * handoff after chosen units.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FightResolver : MonoBehaviour
{
	//===========================================================
	// Event
	//===========================================================
	public delegate void OnUnitFightResolvedHandler(BaseCharacterUnit unit);
	/// <summary>
	/// Occurs when unit fight resolved.
	/// </summary>
	public event OnUnitFightResolvedHandler OnUnitFightResolved;

	public delegate void OnFightResolvedHandler(FightResolver sender);
	/// <summary>
	/// Occurs when fight resolved.
	/// </summary>
	public event OnFightResolvedHandler OnFightResolved;

	public delegate void OnFightStateChangedHandler(FightResolver sender, FightingStateEnum newState);
	/// <summary>
	/// Occurs when fight state changed.
	/// </summary>
	public event OnFightStateChangedHandler OnFightStateChanged;

	public delegate void OnFightStateChangingHandler(FightResolver sender, FightingStateEnum newState, FightingStateEnum oldState);
	/// <summary>
	/// Occurs when fight state changing.
	/// </summary>
	public event OnFightStateChangingHandler OnFightStateChanging;

	public delegate void OnHealUponDeathHandler();
	/// <summary>
	/// Occurs when heal upon death is cast.
	/// </summary>
	public event OnHealUponDeathHandler OnHealUponDeath;

	//===========================================================
	// Public Fields
	//===========================================================

	public int enemiesDefeated;
	public int damage;

	//===========================================================
	// Public Field(Inspector)
	//===========================================================

	/// <summary>
	/// The Delay before start the fight engine
	/// </summary>
	public float delay = 1;

	[Header("Reference")]
	public TeamController teamController;
	public WavesController waveController;
	public CastAbilityView castAbilityView;
	public SpecialAttackSceneController specialAttackScene;
	public SkillSelectAI enemyAI;
	public DeadEffectSpawner deadEffectSpawner;

	[Header("Setting")]
	public bool simultaneousFight = true;

	//===========================================================
	// Private Fields
	//===========================================================

	/// <summary>
	/// The delay before FightState transitions between different FightingStates
	/// </summary>
	private float stateChangeDelay = 0.5f;

	/// <summary>
	/// Set by Init. When false, ShuffleSlot never reshuffles the wave at the end of a round.
	/// </summary>
	bool unitShuffling = true;

	/// <summary>
	/// Units whose handoff is held back. Nothing here removes a single entry, so a unit stays
	/// blocked until ClearResolveBlockingUnits empties the whole list.
	/// </summary>
	List<BaseCharacterUnit> resolveBlockingUnits = new List<BaseCharacterUnit>();
	/// <summary>
	/// Units still expected to report through ReportUnitFightResolved in the current action state;
	/// the state advances when this list becomes empty.
	/// </summary>
	List<BaseCharacterUnit> resolvingUnits = new List<BaseCharacterUnit>();

	GameplayManager gameplayManager;
	public GameplayMatchMaker matchmaker;
	public FightingStateEnum fightState = FightingStateEnum.NonFighting;

	List<BaseCharacterUnit> allUnits = new List<BaseCharacterUnit>();

	//===========================================================
	// Unity Method
	//===========================================================
	void Awake()
	{
		gameplayManager = GetComponent<GameplayManager>();
		gameplayManager.OnGameStateChanged += OnGameStateChanged;
		matchmaker = GetComponent<GameplayMatchMaker>();
		// The resolver listens to its own state-changed event, so every SetState ends by
		// dispatching to ResolveFightState.
		OnFightStateChanged += ResolveFightState;
	}

	void OnDestroy()
	{
		gameplayManager.OnGameStateChanged -= OnGameStateChanged;
	}

	//===========================================================
	// Public Methods
	//===========================================================
	public void Init(bool unitShuffling)
	{
		this.unitShuffling = unitShuffling;
	}

	void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
	{
		if (newState == GameStateEnum.Fighting)
		{
			// With no wave controller or no current wave, OnFightResolved fires directly and
			// fightState is left unchanged.
			if (waveController != null && waveController.GetCurrentWave() != null)
			{
				SetState(FightingStateEnum.PlayerAction);
			}
			else
			{
				// Empty Wave start move phase
				RaiseFightResolved();
			}
		}
	}

	void ResolveFightState(FightResolver sender, FightingStateEnum newState)
	{
		switch (newState)
		{
			case FightingStateEnum.PlayerAction:
				DoPlayerAction();
				break;

			case FightingStateEnum.OpponentDying:
			case FightingStateEnum.PlayerDying:
				DoUnitDying();
				break;

			case FightingStateEnum.OpponentAction:
				DoOpponentAction();
				break;

			case FightingStateEnum.ApplyStatusEffect:
				ApplyStatusEffects();
				break;

			case FightingStateEnum.FightingEnded:
				ClearDeadBody();
				ClearCollectible();
				IncreaseWaveTurnCount();
				// GoToNextState only schedules NonFighting for a later frame, so the shuffle and
				// OnFightResolved below run while fightState is still FightingEnded. NonFighting
				// has no case in this switch, so the cycle rests there.
				GoToNextState();
				ShuffleSlot();
				RaiseFightResolved();
				break;
		}
	}

	void DoPlayerAction()
	{
		resolvingUnits.Clear();
		matchmaker.DoPlayerMatchMaking();
		BaseWave wave = waveController.GetCurrentWave();
		List<PlayerCharacterUnit> units = teamController.teamUnits;
		foreach (BaseCharacterUnit unit in units)
		{
			// Player units get the wave board first and their team board second; opponents get the
			// same two boards in reverse order.
			unit.Resolver.Prepare(this, wave.board, teamController.Board, castAbilityView);
			resolvingUnits.Add(unit);
		}

		if (simultaneousFight)
			StartCoroutine(DoResolveFightSimultaneously());
		else
			DoResolveFightOneByOne();
	}

	void DoUnitDying()
	{
		deadEffectSpawner.PlayDeadFeedback();
	}

	void CastHealUponDeath()
	{
		if (OnHealUponDeath != null)
		{
			OnHealUponDeath.Invoke();
		}
	}

	void DoOpponentAction()
	{
		resolvingUnits.Clear();
		matchmaker.DoOpponentMatchMaking();
		BaseWave wave = waveController.GetCurrentWave();

		List<BaseGameUnit> waveUnits = wave.waveUnits;
		List<BaseCharacterUnit> waveCharacterUnits = new List<BaseCharacterUnit>();
		foreach (BaseGameUnit unit in waveUnits)
		{
			BaseCharacterUnit characterUnit = unit as BaseCharacterUnit;
			if (characterUnit != null)
				waveCharacterUnits.Add(characterUnit);
		}

		// The AI decides for all wave characters before any of them counts down or resolves.
		enemyAI.DecideOnAction(waveCharacterUnits);

		// The foreach casts each collected character to OpponentUnit, so every character unit in
		// the wave is expected to be one; any other type throws InvalidCastException.
		foreach (OpponentUnit unit in waveCharacterUnits)
		{
			unit.DecreaseAttackCountDown();
			unit.Resolver.Prepare(this, teamController.Board, wave.board, castAbilityView);
			resolvingUnits.Add((BaseCharacterUnit)unit);
		}

		if (simultaneousFight)
			StartCoroutine(DoResolveFightSimultaneously());
		else
			DoResolveFightOneByOne();
	}

	void IncreaseWaveTurnCount()
	{
		BaseWave wave = waveController.GetCurrentWave();
		wave.IncreaseTurnCount();
	}

	void ResolveBossDeath()
	{
		BaseWave wave = waveController.GetCurrentWave();

		// Only the first BossUnit in the wave is checked.
		BossUnit bossUnit = wave.waveUnits.Where((unit) => unit is BossUnit).Select((unit) => unit as BossUnit).FirstOrDefault();

		// A dead boss kills every opponent in the wave at once and then notifies the wave
		// controller. This check runs after each unit report and after status effects, so the rest
		// of the wave dies as soon as the boss does.
		if (bossUnit != null && bossUnit.IsDead)
		{
			foreach (BaseGameUnit unit in wave.waveUnits)
			{
				OpponentUnit opponent = unit as OpponentUnit;
				if (opponent != null)
				{
					opponent.InstantDead();
				}
			}

			waveController.BossDefeated();
		}
	}

	void ApplyStatusEffects()
	{
		allUnits.Clear();
		allUnits.AddRange(teamController.teamUnits);
		allUnits.AddRange(waveController.GetCurrentWave().GetOpponentUnits());

		// Only living units tick their effects. The boss check and dead feedback follow because
		// effects can kill units.
		foreach (BaseCharacterUnit unit in allUnits)
		{
			if (!unit.IsDead)
				unit.ApplyStatusEffects();
		}

		ResolveBossDeath();
		DoUnitDying();
	}

	/// <summary>
	/// 몹과 유닛의 시체를 치운다.
	/// </summary>
	void ClearDeadBody()
	{
		BaseWave wave = waveController.GetCurrentWave();
		List<BaseGameUnit> waveUnits = wave.waveUnits;

		foreach (BaseGameUnit unit in waveUnits)
		{
			OpponentUnit Op = unit as OpponentUnit;
			// Only dead opponents that still occupy slots are counted and removed, so
			// enemiesDefeated rises once per removal here.
			if (Op != null && Op.IsDead && Op.slots.Count > 0)
			{
				enemiesDefeated++;
				wave.board.RemoveUnit(Op);
			}
		}

		List<PlayerCharacterUnit> player = teamController.teamUnits;

		// Iterating from the end keeps the remaining indices valid if removing a unit from the
		// team shrinks this same list.
		for (int i = player.Count - 1; i >= 0; i--)
		{
			if (player[i] != null && player[i].IsDead && player[i].slots.Count > 0)
			{
				teamController.Board.RemoveUnit(player[i]);
				teamController.RemoveUnitFromTeam(player[i]);
			}
		}
	}

	/// <summary>
	/// 현재 웨이브에 남아있는 수집할 만한것 치우는것
	/// </summary>
	void ClearCollectible()
	{
		BaseWave wave = waveController.GetCurrentWave();
		List<BaseGameUnit> waveUnits = wave.waveUnits;
		foreach (BaseGameUnit unit in waveUnits)
		{
			if (unit != null && unit is ICollectible)
			{
				wave.board.RemoveUnit(unit);
			}
		}
	}

	void ShuffleSlot()
	{
		BaseWave wave = waveController.GetCurrentWave();

		//itemToken이 있을 때 이동 안하고 하기 위한 if문 용병 이동
		if (unitShuffling && !waveController.ShouldMigrate())
		{
			wave.DoShuffle();
		}
	}

	/// <summary>
	/// Units still resolve in list order. Each unit's DoResolve is awaited, then delay seconds if
	/// its resolver is not idle, then any block placed on that unit, before the next unit starts.
	/// </summary>
	IEnumerator DoResolveFightSimultaneously()
	{
		// A copy is iterated because ReportUnitFightResolved removes entries from resolvingUnits
		// while this loop runs. Iterating the live list would throw InvalidOperationException.
		List<BaseCharacterUnit> units = resolvingUnits.ToList();

		foreach (BaseCharacterUnit unit in units)
		{
			yield return StartCoroutine(unit.Resolver.DoResolve());

			if (!unit.Resolver.IsIdle)
				yield return new WaitForSeconds(delay);

			yield return StartCoroutine(WaitForBlockingUnitRoutineBody(unit));
		}

		// With nothing to resolve, a null report is sent so the state still advances.
		if (units.Count == 0)
			ReportUnitFightResolved(null);

		yield return null;
	}

	void DoResolveFightOneByOne()
	{
		// Starts only the first remaining unit. Its report removes it, and
		// ReportUnitFightResolvedCompleted calls back here for the next one; three units give
		// three starts on three reports.
		if (resolvingUnits != null && resolvingUnits.Count > 0)
		{
			StartCoroutine(resolvingUnits.First().Resolver.DoResolve());
		}
		else
		{
			ReportUnitFightResolved(null);
		}
	}

	IEnumerator WaitForBlockingUnitRoutineBody(BaseCharacterUnit waitingUnit, System.Action callback = null)
	{
		// Waits one frame before checking, so the callback never runs in the frame the wait began,
		// even for an unblocked unit.
		yield return null;

		while (resolveBlockingUnits.Contains(waitingUnit))
			yield return null;

		if (callback != null)
			callback.Invoke();
	}

	public void AddResolveBlockingUnit(BaseCharacterUnit unit)
	{
		// Adding the same unit twice has no extra effect.
		if (!resolveBlockingUnits.Contains(unit))
			resolveBlockingUnits.Add(unit);
	}

	public void ClearResolveBlockingUnits()
	{
		resolveBlockingUnits.Clear();
	}

	public void ReportUnitFightResolved(BaseCharacterUnit unit)
	{
		// A null or already-removed unit changes nothing here, but the boss check, the event and
		// the completion step still run.
		if (unit != null && resolvingUnits.Contains(unit))
			resolvingUnits.Remove(unit);

		ResolveBossDeath();

		if (OnUnitFightResolved != null)
			OnUnitFightResolved.Invoke(unit);

		// For a blocked unit, completion waits until the block is cleared; otherwise it happens
		// within this call.
		if (resolveBlockingUnits.Contains(unit))
			StartCoroutine(WaitForBlockingUnitRoutineBody(unit, ReportUnitFightResolvedCompleted));
		else
			ReportUnitFightResolvedCompleted();
	}

	void ReportUnitFightResolvedCompleted()
	{
		bool done = resolvingUnits.Count == 0;

		if (done)
		{
			GoToNextState();
		}
		else
		{
			// In simultaneous mode the coroutine loop starts the next unit, so nothing is started
			// here.
			if (!simultaneousFight)
				DoResolveFightOneByOne();
		}
	}

	public void GoToNextState()
	{
		// Each call only schedules the next state through SetState, so fightState keeps its old
		// value until the change lands.
		switch (fightState)
		{
			case FightingStateEnum.NonFighting:
				SetState(FightingStateEnum.PlayerAction);
				break;

			case FightingStateEnum.PlayerAction:
				SetState(FightingStateEnum.OpponentDying);
				break;

			case FightingStateEnum.OpponentDying:
				SetState(FightingStateEnum.OpponentAction);
				break;

			case FightingStateEnum.OpponentAction:
				SetState(FightingStateEnum.PlayerDying);
				break;

			case FightingStateEnum.PlayerDying:
				SetState(FightingStateEnum.ApplyStatusEffect);
				break;

			case FightingStateEnum.ApplyStatusEffect:
				SetState(FightingStateEnum.FightingEnded);
				break;

			case FightingStateEnum.FightingEnded:
				SetState(FightingStateEnum.NonFighting);
				break;
		}
	}

	private void SetState(FightingStateEnum newState)
	{
		StartCoroutine(SetStateRoutineBody(newState));
	}

	IEnumerator SetStateRoutineBody(FightingStateEnum newState)
	{
		// Changing handlers receive the new state and the still-current old state before any
		// waiting.
		if (OnFightStateChanging != null)
			OnFightStateChanging.Invoke(this, newState, fightState);

		// Entering OpponentAction waits stateChangeDelay seconds, or one frame in bot play. Every
		// other state waits one frame.
		if (newState == FightingStateEnum.OpponentAction)
		{
			if (TestGameplay.IsBotPlay == false)
			{
				yield return new WaitForSeconds(stateChangeDelay);
			}
			else
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}

		// fightState is updated before OnFightStateChanged fires, so handlers, ResolveFightState
		// included, see the new state.
		fightState = newState;

		if (OnFightStateChanged != null)
			OnFightStateChanged.Invoke(this, newState);
	}

	void RaiseFightResolved()
	{
		if (OnFightResolved != null)
			OnFightResolved.Invoke(this);
	}
}
