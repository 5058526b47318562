/*
 * Drives the team's animations from movement and gameplay events. Awake subscribes to the
 * TeamMover run and stop events and to the GameplayManager win and revive events, and OnDestroy
 * unsubscribes from them. Each handler loops over teamController.teamUnits and plays idle, run or
 * win animations on units that have an animation controller. Win and death also turn units by a
 * random angle, which revive resets.
 */
using UnityEngine;
using System.Collections;

public class TeamAnimationController : MonoBehaviour
{
	private static TeamAnimationController instance;
	/// <summary>
	/// The instance is found lazily by the TeamAnimationController tag on first access, so a tagged
	/// object must exist in the scene.
	/// </summary>
	public static TeamAnimationController Instance
	{
		get
		{
			if(instance == null)
			{
				instance = GameObject.FindGameObjectWithTag("TeamAnimationController").GetComponent<TeamAnimationController>();
			}
			return instance;
		}
	}

	public GameplayManager gameplayManager;
	public Animator cameraPivotAnimator;
	public TeamController teamController;
	public TeamMover teamMover;
	public float deadMaxDelay = 1;

	private void Awake()
	{
		if(cameraPivotAnimator == null)
		{
			cameraPivotAnimator = gameObject.GetComponentInChildren<Animator>();
		}

		// teamMover is used without a null check here and in OnDestroy, so it must be assigned.
		teamMover.OnTeamStopped += OnTeamStopped;
		teamMover.OnTeamRun += OnTeamRun;

		if(gameplayManager == null)
		{
            ConsoleLog.LogWarning("Missing GameplayManager");
            // Without a GameplayManager only run and stop are handled, and win and revive never
            // reach this component.
            return;
		}

        gameplayManager.OnPlayerWin   += OnPlayerWin;
		gameplayManager.OnRevived += OnRevived;
	}

	private void OnDestroy()
	{
		teamMover.OnTeamStopped -= OnTeamStopped;
		teamMover.OnTeamRun -= OnTeamRun;

		if(gameplayManager != null)
		{
			gameplayManager.OnPlayerWin   -= OnPlayerWin;
			gameplayManager.OnRevived -= OnRevived;
		}
	}

	private void OnTeamStopped(TeamMover sender)
	{
		PlayIdle();
	}

	private void OnTeamRun(TeamMover sender)
	{
		PlayRun();
	}

	private void OnRevived(GameplayManager sender)
	{
        teamController.ReviveTeam();
        // Win and death turn each unit by a random yaw, so reviving clears the local rotation
        // before returning to idle.
        ResetRotation();
        PlayIdle();
	}

	private void OnPlayerWin(GameplayManager sender)
	{
		PlayWin();
	}

	private void PlayIdle()
	{
		for(int i = 0; i < teamController.teamUnits.Count; i++)
		{
			if(teamController.teamUnits[i].animationController != null)
			{
				teamController.teamUnits[i].animationController.PlayIdle();
			}
		}
	}

	private void PlayRun()
	{
		for(int i = 0; i < teamController.teamUnits.Count; i++)
		{
			if(teamController.teamUnits[i].animationController != null)
			{
				teamController.teamUnits[i].animationController.PlayRun();
			}
		}
	}

	private void PlayDead()
	{
		for(int i = 0; i < teamController.teamUnits.Count; i++)
		{
			StartCoroutine(PlayDeadRoutineBody(teamController.teamUnits[i]));
		}
	}

    private void ResetRotation()
    {
        for (int i = 0; i < teamController.teamUnits.Count; i++)
        {
            PlayerCharacterUnit teamMember = teamController.teamUnits[i];
            teamMember.transform.localRotation = Quaternion.identity;
        }
    }

	private IEnumerator PlayDeadRoutineBody(PlayerCharacterUnit unit)
	{
		// Each unit waits its own random delay between 0 and deadMaxDelay, so deaths are staggered
		// rather than simultaneous.
		float delayTime = Util.GetRandomRange(0f, deadMaxDelay);
		yield return new WaitForSeconds(delayTime);
		if(unit.animationController != null)
		{
			unit.animationController.PlayDead();
			RandomRotation(unit);
		}
	}

	private void PlayWin()
	{
		for(int i = 0; i < teamController.teamUnits.Count; i++)
		{
			if(teamController.teamUnits[i].animationController != null)
			{
				teamController.teamUnits[i].animationController.PlayWin();
				RandomRotation(teamController.teamUnits[i]);
			}
		}
	}

	private void RandomRotation(PlayerCharacterUnit unit)
	{
		float angle = Util.GetRandomRange(-40f, 40f);
		// The rotation is added to the current one, so repeated calls build up until ResetRotation
		// clears them.
		unit.transform.Rotate(Vector3.up, angle);
	}
}
