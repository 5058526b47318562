/*
 * Moves the team forward along z toward a stop point just before the current wave, easing its
 * speed up while running and down after play leaves the Running state. Each frame, Update
 * accelerates the team, advances and clamps its position, then raises OnTeamRun or OnTeamStopped
 * when the derived moving state changes.
 */
using System.Collections;
using UnityEngine;

public class TeamMover : MonoBehaviour 
{
	public TeamController teamController;
	public GameplayManager gameplayManager;
	public WavesController waveController;
	
	public float runSpeed = 11f;
	public float accelerateDuration = 1.5f;
	public float accelerationMultiplier = 1.5f;
	public float stopDuration = 0.5f;
	public float stopOffset = -2.18f;
	public float minSpeed = 1.0f;

	public bool running;
	public bool moving;

	private float currentSpeed;

	private TeamMovingState currentState;

	public delegate void OnTeamStoppedHandler(TeamMover sender);

	public event OnTeamStoppedHandler OnTeamStopped;

	public delegate void OnTeamRunHandler(TeamMover sender);

	public event OnTeamRunHandler OnTeamRun;

	/// <summary>
	/// Without a gameplay manager this logs a warning and never subscribes, so only StartRun and
	/// StopRun can toggle running.
	/// </summary>
	private void Awake()
	{
		if(teamController == null)
		{
			teamController = gameObject.GetComponent<TeamController>();
		}

		if(gameplayManager == null)
		{
			ConsoleLog.LogWarning("Missing Gameplay Manager");
			return;
		}

		gameplayManager.OnGameStateChanged += OnGameStateChanged;
	}

	private void OnDestroy()
	{
		if(gameplayManager == null)
		{
			return;
		}

		gameplayManager.OnGameStateChanged -= OnGameStateChanged;
	}

	private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
	{
		if(newState != GameStateEnum.Running)
		{
			running = false;

			//animation of stop
			StartCoroutine(Slowdown());
			
		}
		else if(newState == GameStateEnum.Running)
		{
			StartRun();
		}
	}

	public void Init()
	{
		currentState = TeamMovingState.Initial;
	}
	
	public void StartRun()
	{
		running = true;
	}

	public void StopRun()
	{
		running = false;
	}

	private void Update()
	{
		// Running but blocked, or stopped but still moving, keeps the previous state, so events
		// fire only on a clear run or a full stop.
		TeamMovingState newState = currentState;

		if(running)
		{
			AccelerateToMaxSpeed();
		}

		moving = UpdatePosition();

		if(moving && running)
		{
			newState = TeamMovingState.Run;
		}
		else if(!moving && !running)
		{
			newState = TeamMovingState.Stop;
		}

		if(newState != currentState)
		{
			currentState = newState;
			if(currentState == TeamMovingState.Run && OnTeamRun != null)
			{
				OnTeamRun(this);
			}
			else if(currentState == TeamMovingState.Stop && OnTeamStopped!=null)
			{
				OnTeamStopped(this);
			}
		}

	}

	private bool UpdatePosition()
	{
		bool update = false;

		float stopZ = GetStopZ();

		// Advances by currentSpeed × deltaTime without passing stopZ; at or past that point the
		// position snaps to stopZ and speed resets to 0.
		if(transform.position.z < stopZ)
		{
            Vector3 next = Vector3.MoveTowards(transform.position, transform.position + Vector3.forward, currentSpeed*Time.deltaTime);
			if(next.z > stopZ)
			{
				next.z = stopZ;
			}

			transform.position = next;
			update = true;
		}
		else if(transform.position.z >= stopZ)
		{
			Vector3 next = transform.position;
			next.z = stopZ;

			transform.position = next;
			currentSpeed = 0;
			update = false;
		}


		return update;
	}

	private void AccelerateToMaxSpeed()
	{
		if(currentSpeed == runSpeed)
		{
			return;
		}

		// Closes a fixed share of the gap each frame; e.g. deltaTime 0.02 with the defaults 1.5
		// and 1.5 closes 2% of the remaining gap to runSpeed.
		currentSpeed = Mathf.Lerp(currentSpeed, runSpeed, Time.deltaTime * accelerationMultiplier / accelerateDuration);

		currentSpeed = Mathf.Clamp(currentSpeed, 0, runSpeed);
	}

	private IEnumerator Slowdown()
	{
		float stopZ = GetStopZ();

		float startZ = transform.position.z;

		float startSpeed = currentSpeed;

		float targetSpeed = minSpeed;

		float startTime = Time.time;

		// Exits as soon as the state leaves Run or running resumes; lerp reaches minSpeed once a full stopDuration
		// has passed.
		while(currentState == TeamMovingState.Run && !running && currentSpeed != targetSpeed)
		{
			// Example: with stopDuration 0.5, 0.25 seconds in gives t = 0.5, halfway from the
			// starting speed to minSpeed.
			float nomalizedTime = (Time.time - startTime) / stopDuration;
			currentSpeed = Mathf.Lerp(startSpeed, targetSpeed, nomalizedTime);
			yield return null;
		}
	}

	public float GetStopZ()
	{
		// With no current wave the stop point stays one unit ahead, so the team keeps advancing.
		float stopZ = transform.position.z+1;

		BaseWave currentWave = waveController.GetCurrentWave();

		if(currentWave != null)
		{
			stopZ = currentWave.transform.position.z + stopOffset;
		}

		return stopZ;
	}
}
