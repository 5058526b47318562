/*
 * Drives buff and ability handling for both sides of the board as the game state changes. On
 * PrePositioning it rebuilds allUnits from the team and the current wave and clears every buff. On
 * TeamPositioning it gathers existing buffs and passive abilities into each affected unit's
 * BuffController and adds icons. On ApplyPassiveAbilities it applies those buffs, plays feedback
 * one round per feedbackDuration, then raises OnPassiveAbilitiesApplied. Targeting maps an
 * ability's target type to slots on the caster's home or away board, then filters the units in
 * them; allUnits is filled only by ClearBuffs, so PrePositioning must run before the other phases
 * see any unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityController : MonoBehaviour
{
    public delegate void OnPassiveAbilitiesAppliedHandler(AbilityController sender);
    /// <summary>
    /// Raised at the end of ApplyPassiveAbilitiesRoutine, only after every feedback round has
    /// finished waiting.
    /// </summary>
    public event OnPassiveAbilitiesAppliedHandler OnPassiveAbilitiesApplied;

    public TeamMemberPositioning positioning;
    public GameplayManager gameplay;
    public TeamController teamController;
    public WavesController waveController;
    public GameplayTutorialController tutorialController;
    public GameObject activeAbilityPanel;
    public AbilityEffectFactory abilityFeedback;
    /// <summary>
    /// Seconds between feedback rounds; with three rounds and the default of 1, the event fires
    /// about three seconds after the abilities are applied.
    /// </summary>
    public float feedbackDuration = 1f;
    public BoardAbilityActivatingEffectController activationEffectController;

    /// <summary>
    /// Scratch lists for AddBuffs; each passive ability overwrites them with freshly built lists.
    /// </summary>
    List<UnitSlot> affectedSlots = new List<UnitSlot>();
    List<BaseCharacterUnit> affectedUnits = new List<BaseCharacterUnit>();
    /// <summary>
    /// Team units followed by the current wave's opponents, rebuilt only in ClearBuffs; AddBuffs
    /// and the passive routine both iterate it, so it is empty until the first PrePositioning.
    /// </summary>
    List<BaseCharacterUnit> allUnits = new List<BaseCharacterUnit>();

    /// <summary>
    /// Subscribes to selection and state changes; the ability-button handlers are hooked later,
    /// once the game leaves Initializing.
    /// </summary>
    private void Awake()
    {
        positioning.OnSelectionChanged += UpdateSlots;
        gameplay.OnGameStateChanged += OnGameStateChanged;
        // Overwrites any value assigned in the inspector with the component found on, or added to,
        // the team board.
        activationEffectController = teamController.Board.GetOrAddComponent<BoardAbilityActivatingEffectController>();
    }

    /// <summary>
    /// Removes the same handlers Awake and SetAbilityButtonEvent added, including one per current
    /// team unit's ability button.
    /// </summary>
    private void OnDestroy()
    {
        positioning.OnSelectionChanged -= UpdateSlots;
        gameplay.OnGameStateChanged -= OnGameStateChanged;

        foreach (PlayerCharacterUnit unit in teamController.teamUnits)
        {
            unit.AbilityButton.OnButtonPressed -= UpdateAllSlots;
        }
    }

    private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
    {
        // Button handlers are hooked once, when the game leaves Initializing; doing it on every state
        // change would stack duplicate subscriptions.
        if (oldState == GameStateEnum.Initializing)
        {
            SetAbilityButtonEvent();
        }

        // Entering PrePositioning refreshes the unit list and empties every buff before
        // positioning starts.
        if (newState == GameStateEnum.PrePositioning)
        {
            ClearBuffs();
            UpdateAbilityPanelVisibility();
        }

        // Buffs are only collected once TeamPositioning begins, so they rely on the unit list
        // built just before.
        if (newState == GameStateEnum.TeamPositioning)
        {
            AddBuffs();
        }

        if (newState == GameStateEnum.ApplyPassiveAbilities)
        {
            // Runs as a coroutine; this handler returns at once and listeners learn of completion
            // through OnPassiveAbilitiesApplied.
            StartCoroutine(ApplyPassiveAbilitiesRoutine());
        }
    }

    /// <summary>
    /// Hides the active-ability panel through its Animator's "visible" flag whenever the tutorial
    /// disables active skills.
    /// </summary>
    public void UpdateAbilityPanelVisibility()
    {
        Animator animator = activeAbilityPanel.GetComponent<Animator>();
        bool isVisible = !tutorialController.disableActiveSkill;
        animator.SetBool("visible", isVisible);
    }

    /// <summary>
    /// Removing before adding leaves exactly one subscription per button even if this runs more
    /// than once.
    /// </summary>
    public void SetAbilityButtonEvent()
    {
        foreach (PlayerCharacterUnit unit in teamController.teamUnits)
        {
            unit.AbilityButton.OnButtonPressed -= UpdateAllSlots;
            unit.AbilityButton.OnButtonPressed += UpdateAllSlots;
        }
    }

    /// <summary>
    /// Returns the largest feedbackBuffs count among the units, which sets how many feedback rounds
    /// play; counts of 2, 0 and 3 give 3, and an empty list gives 0, so no rounds play.
    /// </summary>
    int GetMaxBuffCount(List<BaseCharacterUnit> allUnits)
    {
        int maxBuffCount = 0;

        foreach (BaseCharacterUnit unit in allUnits)
        {
            if (unit.BuffController.feedbackBuffs.Count > maxBuffCount)
            {
                maxBuffCount = unit.BuffController.feedbackBuffs.Count;
            }
        }

        return maxBuffCount;
    }

    /// <summary>
    /// Order matters: every unit's RemoveBuffs runs before any ability is applied, feedback plays
    /// only after all units are applied, and the event waits for the feedback.
    /// </summary>
    IEnumerator ApplyPassiveAbilitiesRoutine()
    {
        foreach (BaseCharacterUnit unit in allUnits)
        {
            unit.RemoveBuffs();
        }

        ApplyAbilities(allUnits);
        // Waiting on the nested coroutine keeps the event from firing while feedback is still
        // showing.
        yield return StartCoroutine(ApplyFeedbacks(allUnits));

        if (OnPassiveAbilitiesApplied != null)
        {
            OnPassiveAbilitiesApplied(this);
        }
    }

    /// <summary>
    /// Round i shows the i-th feedback buff of every unit that has one; if unit A has two and unit
    /// B one, round 0 shows A[0] and B[0], round 1 shows only A[1], for two waits in total.
    /// </summary>
    public IEnumerator ApplyFeedbacks(List<BaseCharacterUnit> allUnits)
    {
        int maxBuffCount = GetMaxBuffCount(allUnits);

        for (int i = 0; i < maxBuffCount; i++)
        {
            ShowFeedback(i, allUnits);
            yield return new WaitForSeconds(feedbackDuration);
        }
    }

    /// <summary>
    /// Each buff goes through ApplyAbility, so a newly cast buff rolls its success chance
    /// separately for every unit holding it.
    /// </summary>
    public void ApplyAbilities(List<BaseCharacterUnit> allUnits)
    {
        foreach (BaseCharacterUnit unit in allUnits)
        {
            foreach (AbilityGameplayTO ability in unit.BuffController.buffs)
            {
                ApplyAbility(unit, ability);
            }
        }
    }

    void ShowFeedback(int index, List<BaseCharacterUnit> allUnits)
    {
        foreach (BaseCharacterUnit unit in allUnits)
        {
            if (index < unit.BuffController.feedbackBuffs.Count)
            {
                AbilityGameplayTO ability = unit.BuffController.feedbackBuffs[index];
                abilityFeedback.ShowFeedback(unit, ability);
            }
        }
    }

    /// <summary>
    /// Draws a number between 0 and 1 from RandomService, keyed by this class's name, and passes
    /// when it is below successChance; a draw of 0.3 fails against 0.25 and passes against 0.5.
    /// </summary>
    public bool CanCast(AbilityGameplayTO ability)
    {
        float rand = RandomService.Instance.Range(Util.GetClassName(this), 0f, 1f);
        if (rand < ability.AbilityInfo.successChance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Routes the ability to one unit modifier by its action; each Addition and Reduction pair
    /// shares a method, the first matching branch wins, and an action matching no branch changes
    /// nothing.
    /// </summary>
    public static void ApplyAbilityWithoutFeedback(BaseCharacterUnit character, AbilityGameplayTO ability)
    {
        if (ability.AbilityInfo.action == AbilityVO.ActionType.HPAddition || ability.AbilityInfo.action == AbilityVO.ActionType.HPReduction)
        {
            character.AddHealModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.AttackAddition || ability.AbilityInfo.action == AbilityVO.ActionType.AttackReduction)
        {
            character.AddAttackModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.DefenseAddition || ability.AbilityInfo.action == AbilityVO.ActionType.DefenseReduction)
        {
            character.AddDefenseModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.DamageOutputAddition || ability.AbilityInfo.action == AbilityVO.ActionType.DamageOutputReduction)
        {
            character.AddDamageOutputModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.DamageInputAddition || ability.AbilityInfo.action == AbilityVO.ActionType.DamageInputReduction)
        {
            character.AddDamageInputModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.CriticalChanceAddition || ability.AbilityInfo.action == AbilityVO.ActionType.CriticalChanceReduction)
        {
            character.AddCriticalChanceModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.CriticalDamageAddition || ability.AbilityInfo.action == AbilityVO.ActionType.CriticalDamageReduction)
        {
            character.AddCriticalDamageModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.BlockChanceAddition || ability.AbilityInfo.action == AbilityVO.ActionType.BlockChanceReduction)
        {
            character.AddBlockChanceModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.BlockDamageAddition || ability.AbilityInfo.action == AbilityVO.ActionType.BlockDamageReduction)
        {
            character.AddBlockDamageModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.PoisonDamageAddition)
        {
            character.AddPoisonDamageModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.BurnDamageAddition)
        {
            character.AddBurnDamageModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.DefenseIgnore)
        {
            character.AddDefenseIgnoreModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Taunt)
        {
            character.AddTauntModifier(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Dispel || ability.AbilityInfo.action == AbilityVO.ActionType.Cleanse)
        {
            // Dispel and Cleanse both call RemoveModifiersByAbility with the ability itself.
            character.RemoveModifiersByAbility(ability);
        }
        else if (ability.IsRevive())
        {
            character.Revive(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.TargetWeightAddition || ability.AbilityInfo.action == AbilityVO.ActionType.TargetWeightReduction)
        {
            character.AddTargetWeightModifiers(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.HealPotencyAddition || ability.AbilityInfo.action == AbilityVO.ActionType.HealPotencyReduction)
        {
            character.AddHealPotencyModifiers(ability);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.PoisonImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.BurnImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.BlindImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.StunImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.FreezeImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.DiseaseImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.SilenceImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.AttackReductionImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.DefenseReductionImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.DispelImmunity ||
                 ability.AbilityInfo.action == AbilityVO.ActionType.DebuffImmunity)
        {
            // Every immunity action is routed to AddStatusImmunities here, ahead of the
            // IsStatusEffect branch.
            character.AddStatusImmunities(ability);
        }
        else if (ability.IsStatusEffect())
        {
            // Checked last, so any action claimed by an earlier branch never reaches
            // AddStatusEffect.
            character.AddStatusEffect(ability);
        }
    }

    /// <summary>
    /// Queues feedback only for a newly cast ability or an HP change that ShouldShowHealFeedback
    /// allows, and only if its data asks for feedback; AddFeedbackBuff then drops a second entry
    /// with the same action and damage type.
    /// </summary>
    public void AddToFeedbackList(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        if (ability.IsNewlyCasted() || ShouldShowHealFeedback(unit, ability))
        {
            if (ability.AbilityInfo.ShouldShowFeedback())
            {
                ShowFeedbackOnAbilityButton(unit, ability);
                unit.BuffController.AddFeedbackBuff(ability);
            }
        }
    }

    /// <summary>
    /// Only an ability of age 0 rolls CanCast; once UpdateExpiration has raised its age it applies
    /// every time, so a 0.5-chance buff may miss on its first pass but not afterwards.
    /// </summary>
    public void ApplyAbility(BaseCharacterUnit character, AbilityGameplayTO ability)
    {
        if (ability.IsNewlyCasted() && !CanCast(ability))
        {
            return;
        }

        ApplyAbilityWithoutFeedback(character, ability);
    }

    /// <summary>
    /// HP reduction always qualifies; HP addition qualifies only on a non-diseased unit, the same
    /// rule IsUnitAffected uses; every other action returns false.
    /// </summary>
    private static bool ShouldShowHealFeedback(BaseCharacterUnit character, AbilityGameplayTO ability)
    {
        bool ret = false;
        if (ability.AbilityInfo.action == AbilityVO.ActionType.HPReduction)
        {
            ret = true;
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.HPAddition && !character.IsDiseased())
        {
            ret = true;
        }

        return ret;
    }

    public static void ShowFeedbackOnAbilityButton(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        unit.AddBuffIcon(ability);
    }

    /// <summary>
    /// ClearBuffs also rebuilds allUnits, so AddBuffs sees the current wave before the slot effects
    /// are refreshed.
    /// </summary>
    private void RefreshIcons()
    {
        ClearBuffs();
        AddBuffs();
        UpdateAllSlots();
    }

    private void UpdateAllSlots()
    {
        activationEffectController.UpdateAllSlots();
    }

    /// <summary>
    /// True for an Active ability when the unit cannot cast, or when it is a player unit whose
    /// ability button is not activated; passive abilities always return false.
    /// </summary>
    bool ShouldExcludeActive(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        bool ret = false;
        if (ability.AbilityInfo.type == AbilityVO.AbilityType.Active)
        {
            if (unit.IsUnableToCast())
            {
                return true;
            }

            if (unit is PlayerCharacterUnit && !((PlayerCharacterUnit)unit).AbilityButton.isActivated)
            {
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Runs three passes over the living units: existing buffs for all, then passive abilities
    /// spread to their targets, then icons, so icons reflect buffs that units visited later in the
    /// second pass placed on units visited earlier.
    /// </summary>
    private void AddBuffs()
    {
        foreach (BaseCharacterUnit unit in allUnits)
        {
            if (unit.IsDead)
            {
                continue;
            }

            AddExistingBuffs(unit);
        }

        foreach (BaseCharacterUnit unit in allUnits)
        {
            if (unit.IsDead)
            {
                continue;
            }

            foreach (AbilityGameplayTO ability in unit.abilities)
            {
                // Tutorial flags suppress active or passive abilities by their type before the
                // other checks.
                bool shouldSkip = ability.AbilityInfo.type == AbilityVO.AbilityType.Active && tutorialController.disableActiveSkill;
                shouldSkip = shouldSkip || (ability.AbilityInfo.type == AbilityVO.AbilityType.Passive && tutorialController.disablePassiveSkill);

                // Only abilities with the Passive animation type that are neither one-time nor
                // on-hit are spread as buffs here.
                if (shouldSkip ||
                    !ability.IsPassive() ||
                    ability.AbilityInfo.IsOneTimeAbility() ||
                    ability.IsOnHitType())
                {
                    continue;
                }

                affectedSlots.Clear();
                affectedUnits.Clear();
                // Targets are worked out from the caster's own position, and immunities are not
                // checked at this stage.
                affectedSlots = GetAffectedSlots(unit, ability);
                affectedUnits = GetAffectedUnits(affectedSlots, ability);

                foreach (BaseCharacterUnit affectedUnit in affectedUnits)
                {
                    // AddBuff stores a clone and keeps only the more beneficial of two non-rune
                    // buffs with the same action and damage type.
                    affectedUnit.BuffController.AddBuff(ability);
                }
            }
        }

        foreach (BaseCharacterUnit unit in allUnits)
        {
            if (unit.IsDead)
            {
                continue;
            }

            foreach (AbilityGameplayTO ability in unit.BuffController.buffs)
            {
                if (ShouldAddBuffIcon(ability))
                {
                    unit.AddBuffIcon(ability);
                }
            }
        }
    }

    /// <summary>
    /// An ability past age 0 always gets an icon; a newly cast one only if it has a buff_src, a
    /// successChance of exactly 1 and a non-random target, so a newly cast buff at 0.8 chance shows
    /// none.
    /// </summary>
    private bool ShouldAddBuffIcon(AbilityGameplayTO ability)
    {
        bool should = false;
        if (!ability.IsNewlyCasted())
        {
            should = true;
        }
        else if (!ability.AbilityInfo.buff_src.IsNullOrEmpty() &&
            ability.AbilityInfo.successChance == 1 &&
            ability.AbilityInfo.target != AbilityVO.TargetType.EnemyRandom &&
            ability.AbilityInfo.target != AbilityVO.TargetType.AlliesRandom)
        {
            should = true;
        }

        return should;
    }

    /// <summary>
    /// Each side effect is wrapped in a new cluster record with the original caster; being new, it
    /// has age 0 and rolls its own successChance in ApplyAbility, while ShowFeedback is called
    /// whatever the roll gives.
    /// </summary>
    public void ApplySideEffects(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        foreach (AbilityVO sideEffectAbility in ability.AbilityInfo.SideEffects)
        {
            PlayerAbilityClusterRO vo = new PlayerAbilityClusterRO(null, sideEffectAbility);
            AbilityGameplayTO sideEffectAbilityTO = new AbilityGameplayTO(vo, ability.Caster);

            ApplyAbility(unit, sideEffectAbilityTO);
            abilityFeedback.ShowFeedback(unit, sideEffectAbilityTO);
        }
    }

    /// <summary>
    /// Uses AddExistingBuff, which appends without the per-action replacement AddBuff performs.
    /// </summary>
    private void AddExistingBuffs(BaseCharacterUnit unit)
    {
        foreach (AbilityGameplayTO ability in unit.GetExistingAbilities())
        {
            unit.BuffController.AddExistingBuff(ability);
        }
    }

    /// <summary>
    /// Rebuilds allUnits, team first then the current wave, and then empties buffs, feedback and
    /// icons on every one of them.
    /// </summary>
    private void ClearBuffs()
    {
        allUnits.Clear();
        allUnits.AddRange(teamController.teamUnits);
        allUnits.AddRange(waveController.GetCurrentWave().GetOpponentUnits());

        foreach (BaseCharacterUnit unit in allUnits)
        {
            unit.BuffController.RemoveAllBuffs();
        }
    }

    /// <summary>
    /// Highlights are cleared in any state, but buffs are rebuilt and areas highlighted only during
    /// TeamPositioning, and only for a selected player unit.
    /// </summary>
    void UpdateSlots(TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit)
    {
        ClearAllSlot();

        if (gameplay.GameState == GameStateEnum.TeamPositioning)
        {
            RefreshIcons();
            if (selectedUnit != null)
            {
                PlayerCharacterUnit unit = selectedUnit as PlayerCharacterUnit;
                if (unit != null)
                {
                    HighlightAllAbilityAreas(unit);
                }
            }
        }
    }

    private void HighlightAllAbilityAreas(PlayerCharacterUnit unit)
    {
        // Takes the first non-active ability that has a target pattern; only it is highlighted,
        // and only if its data asks for feedback.
        AbilityGameplayTO passiveAbility = unit.abilities.Find(x => x.AbilityInfo.type != AbilityVO.AbilityType.Active && x.AbilityInfo.target_pattern != null);

        if (passiveAbility != null && passiveAbility.AbilityInfo.ShouldShowFeedback())
        {
            HighlightAbilityArea(unit, passiveAbility);
        }

        // The active area needs a Cast animation type, a target pattern and a buff_src, and is
        // shown only while the unit's ability button is activated.
        AbilityGameplayTO activeAbility =
            unit.abilities.Find(x => x.IsCastType() && x.AbilityInfo.target_pattern != null && x.AbilityInfo.buff_src != null);

        if (unit.AbilityButton.isActivated && activeAbility != null)
        {
            HighlightAbilityArea(unit, activeAbility);
        }
    }

    private void HighlightAbilityArea(PlayerCharacterUnit unit, AbilityGameplayTO ability)
    {
        List<UnitSlot> slots = GetAffectedSlots(unit, ability);
        foreach (UnitSlot slot in slots)
        {
            HighlightSlot(slot, ability);
        }
    }

    /// <summary>
    /// Null slots are skipped because GetAffectedSlots can add null entries from the board lookups
    /// it uses.
    /// </summary>
    private void HighlightSlot(UnitSlot highlightSlot, AbilityGameplayTO ability)
    {
        if (highlightSlot == null)
        {
            return;
        }
        highlightSlot.Appearance.DoAbilityHighlight(ability.AbilityInfo);
    }

    private void ClearAllSlot()
    {
        TeamBoardController playerBoard = teamController.Board;
        TeamBoardController waveBoard = waveController.GetCurrentWave().board;

        ClearPlayerBoard(playerBoard);
        ClearPlayerBoard(waveBoard);
    }

    /// <summary>
    /// Visits every column and row within the board's Dimension and clears any slot found there.
    /// </summary>
    private void ClearPlayerBoard(TeamBoardController board)
    {
        for (int col = 0; col < board.Dimension.x; col++)
        {
            for (int row = 0; row < board.Dimension.y; row++)
            {
                UnitSlot slot = board.GetSlot(col, row);
                ClearSlot(slot);
            }
        }
    }

    private void ClearSlot(UnitSlot slot)
    {
        if (slot == null)
        {
            return;
        }
        slot.Appearance.ClearAbilityHighlight();
    }

    /// <summary>
    /// The caster's side picks the boards: a player unit treats the team board as home and the wave
    /// board as away, an opponent the reverse; area targets expand the ability's AOE parts around
    /// the position, and EnemyLocked takes the away slot at that same position, so a player at
    /// (1,2) hits away slot (1,2).
    /// </summary>
    public List<UnitSlot> GetAffectedSlots(BaseCharacterUnit character, AbilityGameplayTO ability, IntVector2? overridedPosition = null)
    {
        IntVector2 position = character.unitPosition;
        // An override lets callers measure the area from another position, while the character
        // still decides which boards are used.
        if (overridedPosition != null)
        {
            position = overridedPosition.Value;
        }


        List<UnitSlot> ret = new List<UnitSlot>();

        List<BaseCharacterUnit> units = new List<BaseCharacterUnit>();

        units.Clear();

        TeamBoardController boardHome = null;
        TeamBoardController boardAway = null;

        if (character is PlayerCharacterUnit)
        {
            boardHome = teamController.Board;
            boardAway = waveController.GetCurrentWave().board;
            units.AddRange(teamController.teamUnits);
        }
        else if (character is OpponentUnit)
        {
            boardHome = waveController.GetCurrentWave().board;
            boardAway = teamController.Board;
            units.AddRange(waveController.GetCurrentWave().GetOpponentUnits());
        }

        if (ability.AbilityInfo.target == AbilityVO.TargetType.AlliesArea)
        {
            ret = boardHome.GetSlotsUsingAOEData(ability.AbilityInfo.GetAOEParts(), position);
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.AlliesSelf)
        {
            ret.Add(character.GetMainSlot());
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.AlliesRandom)
        {
            ret.Add(boardHome.GetRandomBaseCharacterUnitSlot());
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.AlliesLowestHP)
        {
            BaseCharacterUnit unit = GetLowestHPUnit(units);
            if (unit != null)
            {
                ret.Add(unit.GetMainSlot());
            }
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.EnemiesArea)
        {
            ret = boardAway.GetSlotsUsingAOEData(ability.AbilityInfo.GetAOEParts(), position);
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.EnemyLocked)
        {
            ret.Add(boardAway.GetSlot(position));
        }
        else if (ability.AbilityInfo.target == AbilityVO.TargetType.EnemyRandom)
        {
            ret.Add(boardAway.GetRandomBaseCharacterUnitSlot());
        }

        // Target types without a branch here return an empty list.
        return ret;
    }

    /// <summary>
    /// Returns the first unit with the lowest CurrentHP, so ties go to the earlier unit; it does
    /// not check IsDead, and GetAffectedUnits drops dead units afterwards.
    /// </summary>
    private BaseCharacterUnit GetLowestHPUnit(List<BaseCharacterUnit> units)
    {
        if (units.IsNullOrEmpty())
        {
            return null;
        }

        BaseCharacterUnit ret = units[0];
        foreach (BaseCharacterUnit unit in units)
        {
            if (unit.CurrentHP < ret.CurrentHP)
            {
                ret = unit;
            }
        }

        return ret;
    }

    /// <summary>
    /// Revive ignores the slots and picks one random dead unit from the caster's side, returning an
    /// empty list when none is dead; any other ability keeps the slot occupants that IsUnitAffected
    /// accepts.
    /// </summary>
    public List<BaseCharacterUnit> GetAffectedUnits(List<UnitSlot> affectedSlots, AbilityGameplayTO ability, bool checkImmunities = false)
    {
        List<BaseCharacterUnit> ret = new List<BaseCharacterUnit>();

        if (ability.IsRevive())
        {
            List<BaseCharacterUnit> units = new List<BaseCharacterUnit>();
            if (ability.Caster is PlayerCharacterUnit)
            {
                units = teamController.deadUnits;
            }
            else if (ability.Caster is OpponentUnit)
            {
                units = waveController.deadUnitsInWave;
            }

            if (units.IsNullOrEmpty())
            {
                return ret;
            }

            int randomNumber = RandomService.Instance.Range(Util.GetClassName(this), 0, units.Count);
            ret.Add(units[randomNumber]);

            return ret;
        }

        foreach (UnitSlot slot in affectedSlots)
        {
            if (slot != null && slot.ContentUnit != null)
            {
                BaseCharacterUnit targetUnit = slot.ContentUnit as BaseCharacterUnit;
                if (IsUnitAffected(targetUnit, ability, checkImmunities))
                {
                    ret.Add(targetUnit);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Null or dead units are never affected and immunities count only on request; attack and
    /// damage-output actions also need a matching damage type, HP addition needs a non-diseased
    /// target, and every other action affects any living unit.
    /// </summary>
    public bool IsUnitAffected(BaseCharacterUnit targetUnit, AbilityGameplayTO ability, bool checkImmunities)
    {
        bool ret = false;
        if (targetUnit == null || targetUnit.IsDead)
        {
            return ret;
        }

        if (checkImmunities && targetUnit.HasImmunity(ability, targetUnit))
        {
            return ret;
        }

        if (ability.AbilityInfo.action == AbilityVO.ActionType.AttackAddition ||
                ability.AbilityInfo.action == AbilityVO.ActionType.AttackReduction ||
                ability.AbilityInfo.action == AbilityVO.ActionType.DamageOutputAddition ||
                ability.AbilityInfo.action == AbilityVO.ActionType.DamageOutputReduction)

        {
            if (IsSameDamageType(targetUnit, ability))
            {
                ret = true;
            }
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.HPAddition)
        {
            if (!targetUnit.IsDiseased())
            {
                ret = true;
            }
        }
        else
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Any, SingleTarget and AOE match every unit; Physical and Magical compare the unit's
    /// DamageType; Fire, Water and Wood compare its Element, so a Fire ability on a Water unit
    /// returns false.
    /// </summary>
    public static bool IsSameDamageType(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        bool ret = false;
        if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Any ||
                ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget ||
                ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE)
        {
            return true;
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical && unit.DamageType == DamageType.Physical)
        {
            ret = true;
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical && unit.DamageType == DamageType.Magical)
        {
            ret = true;
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Fire && unit.Element == ElementalTypes.Fire)
        {
            ret = true;
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Water && unit.Element == ElementalTypes.Water)
        {
            ret = true;
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Wood && unit.Element == ElementalTypes.Wood)
        {
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Only the max HP, attack and defense actions are handled, each pair by one
    /// StatModifierAbility call; any other action does nothing.
    /// </summary>
    public void ApplyOneTimeAbility(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        if (ability.AbilityInfo.action == AbilityVO.ActionType.MaxHPAddition || ability.AbilityInfo.action == AbilityVO.ActionType.MaxHPReduction)
        {
            StatModifierAbility.MaxHpAddition(ability, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.MaxAttackAddition || ability.AbilityInfo.action == AbilityVO.ActionType.MaxAttackReduction)
        {
            StatModifierAbility.MaxAttackAddition(ability, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.MaxDefenseAddition || ability.AbilityInfo.action == AbilityVO.ActionType.MaxDefenseReduction)
        {
            StatModifierAbility.MaxDefenseAddition(ability, unit);
        }
    }
}
