/*
 * Plays background music, ambient loops and sound effects in response to gameplay events. Awake
 * subscribes handlers on the gameplay manager, positioning, wave controller, ability effect
 * factory and special attack controller, and OnDestroy removes the same set. Per-unit animation,
 * landing and element-ability events are hooked in Register and released in OnUnitDestroy, and an
 * opponent's tribe decides which handlers it gets. Game state drives the music: the default track
 * when the game ends, ambient during play, and boss tracks when the wave controller reports a
 * boss. Element ability sounds are throttled by a counter of running coroutines, and most generic
 * effects get a random pitch between 1 and 1.2.
 */
using UnityEngine;
using System.Collections;

using Debug = UnityEngine.Debug;

public class GameplaySoundController : BaseEffectSpawner {

  [Header("Reference")]
  public GameplayManager gameplay;
  public TeamMemberPositioning positioning;
  public WavesController waveController;

  public AbilityEffectFactory abilityEffectFactory;

  public SpecialAttackSceneController speciaalAttackSceneController;

  [Header("BG & Ambient")]
  public AudioClip defaultBackground;
  public AudioClip ambient;
  public AudioClip bossComing;
  public AudioClip bossFight;

  [Header("Effect")]
  public AudioClip tileCreating;

  [Header("Ability")]
  public AudioClip castAbility;
  public AudioClip buff;
  public AudioClip deBuff;
  public AudioClip burn;
  public AudioClip poison;
  public AudioClip freeze;
  public AudioClip specialAttack;
  public AudioClip specialAttackHit;

  public AudioClip jump;
  [Range(0,1)]
  public float dragVolumeScale = 0.6f;
  [Range(0,1)]
  public float jumpVolumeScale = 0.6f;
  [Range(0,1)]
  public float attackVolumeScale = 1.0f;
  [Range(0,1)]
  public float abilityVolumeScale = 1.0f;

  public AudioClip minotaurJump;
  public AudioClip minotaurHit;

  public AudioClip witchHit;
  public AudioClip witchHealUponDeath;

  public AudioClip darkElfHit;

  public AudioClip graveRise;
  public AudioClip graveCollapse;
  public AudioClip[] spawnSkeleton;

  public AudioClip[] normalAttack;
  public AudioClip[] abilityAttack;
  /// <summary>
  /// Upper bound on element ability sounds whose coroutines are still running; further requests are
  /// dropped until one of them finishes.
  /// </summary>
  public int maxAbilityCount = 4;
  /// <summary>
  /// Seconds a played ability sound keeps its place in the playingElementEffect count after it
  /// starts.
  /// </summary>
  public float abilityDelay = 0.5f;

  public AudioClip bossHitTheGround;
  public float hitTheGroundVolumeScale = 1.0f;

  public AudioClip crow;
  public float crowVolumeScale = 1.0f;
  public float crowMinDelay = 3.0f;
  public float crowMaxDelay = 6.0f;

  public AudioClip chestDrop;

  public AudioClip yaySound;

  /// <summary>
  /// Handle of the running crow loop, cleared by StopCrowEffect or by the loop itself when it
  /// exits.
  /// </summary>
  private Coroutine crowRoutine;
  /// <summary>
  /// Loop flag read by CrowEffectRoutineBody; clearing it lets the loop end at its next check.
  /// </summary>
  private bool playingCrow = false;

  /// <summary>
  /// Number of PlayEffectWithRandomDelay coroutines currently counted against maxAbilityCount.
  /// </summary>
  private int playingElementEffect = 0;

  /// <summary>
  /// Stays -1 until Init is called, so OnWaveChanged only plays the boss warning for a wave number
  /// equal to this value.
  /// </summary>
  private int bossSpawnTurn = -1;

  /// <summary>
  /// The subscriptions made here must stay in step with the removals in OnDestroy, or handlers
  /// would keep firing on a destroyed controller.
  /// </summary>
  private void Awake()
  {
    gameplay.OnGameStateChanged += OnGameStateChanged;
    positioning.OnSelectionChanged += OnSelectionChanged;
    waveController.OnWaveChanged += OnWaveChanged;

    abilityEffectFactory.OnCastEffectCreated += OnCastEffectCreated;
    abilityEffectFactory.OnAbilityEffectCreated += OnAbilityEffectCreated;

    speciaalAttackSceneController.OnSpecialAttackStarted += OnSpecialAttack;
    speciaalAttackSceneController.OnSpecialAttackHit += OnSpecialAttackHit;
  }

  private void OnDestroy()
  {
    gameplay.OnGameStateChanged -= OnGameStateChanged;
    positioning.OnSelectionChanged -= OnSelectionChanged;
    waveController.OnWaveChanged -= OnWaveChanged;

    abilityEffectFactory.OnCastEffectCreated -= OnCastEffectCreated;
    abilityEffectFactory.OnAbilityEffectCreated -= OnAbilityEffectCreated;

    speciaalAttackSceneController.OnSpecialAttackStarted -= OnSpecialAttack;
    speciaalAttackSceneController.OnSpecialAttackHit -= OnSpecialAttackHit;
  }

  private void Start()
  {
    PlayDefaultBackground();
  }

  /// <summary>
  /// Sets the wave number whose arrival switches the background to the incoming-boss track in
  /// OnWaveChanged.
  /// </summary>
  public void Init(int bossSpawnTurn)
  {
    this.bossSpawnTurn = bossSpawnTurn;
  }

  /// <summary>
  /// A unit that is not a BaseCharacterUnit or has no animation controller gets no sounds and is
  /// not passed to base.Register either.
  /// </summary>
  public override void Register
  (BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects)
  {
    var character = unit as BaseCharacterUnit; //Check Character first to prevent mixed up with opponent scripts
    var opponent = unit as OpponentUnit;

    if(character != null && character.animationController != null)
    {
      // Minotaurs get their own jump and hit sounds, witches and dark elves only a hit sound, and
      // any other opponent or player character gets the generic jump and attack sounds.
      if(opponent != null)
      {
        if(opponent.OpponentTribe == EnemyTribe.Minotaur)
        {
          character.animationController.OnActionStart += PlayMinotaurJump;
          character.animationController.OnActionHit += PlayMinotaurHit;
        }
        else if(opponent.OpponentTribe == EnemyTribe.Witch)
        {
          character.animationController.OnActionHit += PlayWitchHit;
        }
        else if(opponent.OpponentTribe == EnemyTribe.DarkElf)
        {
          character.animationController.OnActionHit += PlayDarkElfHit;
        }
        else
        {
          character.animationController.OnActionStart += OnUnitActionStart;
          character.animationController.OnActionHit += OnUnitActionHit;
        }
      }
      else
      {
        character.animationController.OnActionStart += OnUnitActionStart;
        character.animationController.OnActionHit += OnUnitActionHit;
      }

      var fallFromAbove = character.GetComponent<UnitFallFromAbove>();
      if(fallFromAbove != null)
      {
        fallFromAbove.OnHitTheGround += OnHitTheGround;
      }

      // This is the same cast as character, so the element ability handler is attached to every
      // unit that reaches this point.
      var playerCharacterUnit = unit as BaseCharacterUnit;
      if(playerCharacterUnit != null)
      {
        playerCharacterUnit.OnElementAbility += OnElementAbility;
      }

      base.Register(unit, unitComponentEffects);
    }
  }

  /// <summary>
  /// Mirrors Register, removing the same tribe-specific handlers so the destroyed unit's events no
  /// longer reach this controller.
  /// </summary>
  protected override void OnUnitDestroy(BaseGameUnit unit)
  {
    var character = unit as BaseCharacterUnit; //Check Character first to prevent mixed up with opponent scripts

    var opponent = unit as OpponentUnit;
    if(opponent != null)
    {
      if(opponent.OpponentTribe == EnemyTribe.Minotaur)
      {
        character.animationController.OnActionStart -= PlayMinotaurJump;
        character.animationController.OnActionHit -= PlayMinotaurHit;
      }
      else if(opponent.OpponentTribe == EnemyTribe.Witch)
      {
        character.animationController.OnActionHit -= PlayWitchHit;
      }
      else if(opponent.OpponentTribe == EnemyTribe.DarkElf)
      {
        character.animationController.OnActionHit -= PlayDarkElfHit;
      }
      else
      {
        character.animationController.OnActionStart -= OnUnitActionStart;
        character.animationController.OnActionHit -= OnUnitActionHit;
      }
    }
    else
    {
      character.animationController.OnActionStart -= OnUnitActionStart;
      character.animationController.OnActionHit -= OnUnitActionHit;
    }

    var fallFromAbove = character.GetComponent<UnitFallFromAbove>();
    if(fallFromAbove != null)
    {
      fallFromAbove.OnHitTheGround -= OnHitTheGround;
    }

    var playerCharacterUnit = unit as BaseCharacterUnit;
    if(playerCharacterUnit != null)
    {
      playerCharacterUnit.OnElementAbility -= OnElementAbility;
    }

    base.OnUnitDestroy(unit);
  }

  /// <summary>
  /// Bot play leaves the music untouched. Every state other than GameEnded restarts the ambient
  /// loop, so this runs on each state change during play.
  /// </summary>
  private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
  {
    if(TestGameplay.IsBotPlay)
    {
      return;
    }

    if(newState == GameStateEnum.GameEnded)
    {
      StopAmbient();
      StopCrowEffect();
      PlayDefaultBackground();
    }
    else
    {
      PlayAmbient();
      if(waveController.IsBossInWave())
      {
        StartCrowEffect();
      }
    }

    // Entering team positioning plays the tile sound at full volume and, for boss waves, switches
    // the background to the boss fight track.
    if(newState == GameStateEnum.TeamPositioning)
    {
      PlayPositioning();

      if(waveController.IsBossInWave())
      {
        PlayBossMusic();
      }
    }
  }

  /// <summary>
  /// Only a non-null selection during positioning plays the tile sound, at dragVolumeScale, so
  /// deselecting stays silent.
  /// </summary>
  private void OnSelectionChanged(TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit)
  {
    if(selectedUnit != null && gameplay.GameState == GameStateEnum.TeamPositioning)
    {
      PlayPositioning(dragVolumeScale);
    }
  }

  /// <summary>
  /// Hit events also arrive in other animation states; only the Attack state produces the attack
  /// sound.
  /// </summary>
  private void OnUnitActionHit(UnitAnimationController sender)
  {
    if(sender.CurrentState == UnitAnimationStates.Attack)
    {
      PlayAttack();
    }
  }

  private void OnUnitActionStart(UnitAnimationController sender)
  {
    PlayJump();
  }

  private void OnHitTheGround(UnitFallFromAbove sender)
  {
    PlayBossHitTheGround();
  }

  /// <summary>
  /// A null or empty affected list still counts as one slot, e.g. 0 slots becomes 1.
  /// </summary>
  private void OnElementAbility(BaseCharacterUnit sender, UnitSlot target, System.Collections.Generic.List<UnitSlot> affectedSlots)
  {
    var affectedSlotCount = 1;
    if(affectedSlots != null)
    {
      affectedSlotCount = Mathf.Max(affectedSlots.Count, 1);
    }
    PlayAbilityAttack(affectedSlotCount);
  }

  private void OnWaveChanged(WavesController sender, BaseWave newWave, int currentWave, int originalTotalWave)
  {
    if(currentWave == bossSpawnTurn)
    {
      PlayIncomingBoss();
    }
  }

  private void OnCastEffectCreated()
  {
    SoundManager.Instance.PlayFx(castAbility);
  }

  /// <summary>
  /// Buffs are checked first, so the buff sound wins over any action type; non-buff actions other
  /// than burn, poison and freeze fall back to the debuff sound.
  /// </summary>
  private void OnAbilityEffectCreated(AbilityGameplayTO ability)
  {
    if(ability.AbilityInfo.IsBuff())
    {
      SoundManager.Instance.PlayFx(buff);
    }
    else if (ability.AbilityInfo.action == AbilityVO.ActionType.Burn)
    {
      SoundManager.Instance.PlayFx(burn);
    }
    else if (ability.AbilityInfo.action == AbilityVO.ActionType.Poison)
    {
      SoundManager.Instance.PlayFx(poison);
    }
    else if (ability.AbilityInfo.action == AbilityVO.ActionType.Freeze)
    {
      SoundManager.Instance.PlayFx(freeze);
    }
    else
    {
      SoundManager.Instance.PlayFx(deBuff);
    }
  }

  private void OnSpecialAttack()
  {
    SoundManager.Instance.PlayFx(specialAttack);
  }

  private void OnSpecialAttackHit()
  {
    SoundManager.Instance.PlayFx(specialAttackHit);
  }

  /// <summary>
  /// Skips when no clips are assigned or maxAbilityCount coroutines are already counted; e.g. with
  /// the default 4, a fifth ability inside the window plays no sound.
  /// </summary>
  private void PlayAbilityAttack(int affectedSlotCount)
  {
    if(abilityAttack == null || abilityAttack.Length == 0 || playingElementEffect >= maxAbilityCount)
    {
      return;
    }

    var sound = abilityAttack[Util.GetRandomRange(0, abilityAttack.Length)];

    StartCoroutine(PlayEffectWithRandomDelay(sound, affectedSlotCount, abilityVolumeScale, 0.2f));
  }

  /// <summary>
  /// The counter rises before the first wait and falls only after the random delay plus
  /// abilityDelay, so with the values shown each sound holds its place for up to 0.2 + 0.5 = 0.7
  /// seconds.
  /// </summary>
  private IEnumerator PlayEffectWithRandomDelay(AudioClip sound, int count, float volumeScale, float maxDelay)
  {
    playingElementEffect += 1;
    float delay = Util.GetRandomRange(0, maxDelay);
    yield return new WaitForSeconds(delay);

    SoundManager.Instance.PlayFx(sound, volumeScale, GetRandomPitch());

    yield return new WaitForSeconds(abilityDelay);
    playingElementEffect -= 1;
  }

  private void PlayIncomingBoss()
  {
    SoundManager.Instance.PlayBg(bossComing, true);
  }

  private void PlayBossMusic()
  {
    SoundManager.Instance.PlayBg(bossFight, true);
  }

  private void PlayBossHitTheGround()
  {
    SoundManager.Instance.PlayFx(bossHitTheGround, hitTheGroundVolumeScale, GetRandomPitch());
  }

  public void PlayChestDrop()
  {
    SoundManager.Instance.PlayFx(chestDrop);
  }

  public void PlayYaySound()
  {
    SoundManager.Instance.PlayFx(yaySound);
  }

  private void PlayDefaultBackground()
  {
    SoundManager.Instance.PlayBg(defaultBackground, true);
  }

  /// <summary>
  /// Returns silently when no attack clips are assigned; otherwise picks a random clip and plays it
  /// at attackVolumeScale with a random pitch.
  /// </summary>
  private void PlayAttack()
  {
    if(normalAttack == null || normalAttack.Length == 0)
    {
      return;
    }

    var sound = normalAttack[Util.GetRandomRange(0, normalAttack.Length)];

    SoundManager.Instance.PlayFx(sound, attackVolumeScale, GetRandomPitch());
  }

  /// <summary>
  /// Tribe sounds play at full volume and a fixed pitch of 1, unlike the generic unit sounds.
  /// </summary>
  private void PlayMinotaurJump(UnitAnimationController sender)
  {
    SoundManager.Instance.PlayFx(minotaurJump, 1f, 1f);
  }

  private void PlayMinotaurHit(UnitAnimationController sender)
  {
    if(sender.CurrentState == UnitAnimationStates.Attack)
    {
      SoundManager.Instance.PlayFx(minotaurHit, 1f, 1f);
    }
  }

  private void PlayWitchHit(UnitAnimationController sender)
  {
    SoundManager.Instance.PlayFx(witchHit, 1f, 1f);
  }

  private void PlayDarkElfHit(UnitAnimationController sender)
  {
    SoundManager.Instance.PlayFx(darkElfHit, 1f, 1f);
  }

  public void PlayWitchHealUponDeath()
  {
    SoundManager.Instance.PlayFx(witchHealUponDeath, 1f, 1f);
  }

  public void PlayGraveRise()
  {
    SoundManager.Instance.PlayFx(graveRise, 1f, 1f);
  }

  public void PlayGraveCollapse()
  {
    SoundManager.Instance.PlayFx(graveCollapse, 1f, 1f);
  }

  public void PlaySpawnSkeleton()
  {
    var rand = Util.GetRandomRange(0, spawnSkeleton.Length);
    SoundManager.Instance.PlayFx(spawnSkeleton[rand], 1f, 1f);
  }

  private void PlayJump()
  {
    SoundManager.Instance.PlayFx(jump, jumpVolumeScale, GetRandomPitch());
  }

  private void PlayPositioning(float volumeScale = 1f)
  {
    SoundManager.Instance.PlayFx(tileCreating, volumeScale, GetRandomPitch());
  }

  private void PlayAmbient()
  {
    SoundManager.Instance.PlayAmbient(ambient, true);
  }

  /// <summary>
  /// Passing a null clip to PlayAmbient is how the ambient loop is silenced here.
  /// </summary>
  private void StopAmbient()
  {
    SoundManager.Instance.PlayAmbient(null, true);
  }

  private void StartCrowEffect()
  {
  }

  /// <summary>
  /// Clears the loop flag, then stops and forgets the tracked coroutine; with no loop running it
  /// only clears the flag.
  /// </summary>
  private void StopCrowEffect()
  {
    playingCrow = false;

    if(crowRoutine != null)
    {
      StopCoroutine(crowRoutine);
      crowRoutine = null;
    }
  }

  /// <summary>
  /// Waits a random time between crowMinDelay and crowMaxDelay, then rechecks playingCrow so a stop
  /// during the wait plays no further crow; on exit it clears its own handle.
  /// </summary>
  private IEnumerator CrowEffectRoutineBody()
  {
    while(playingCrow)
    {
      yield return new WaitForSeconds(Util.GetRandomRange(crowMinDelay, crowMaxDelay));
      if(playingCrow)
      {
        SoundManager.Instance.PlayFx(crow, crowVolumeScale, GetRandomPitch());
      }
    }

    crowRoutine = null;
  }

  /// <summary>
  /// A random pitch between 1 and 1.2 keeps repeated effects from sounding identical.
  /// </summary>
  private float GetRandomPitch()
  {
    return Util.GetRandomRange(1f, 1.2f);
  }
}
