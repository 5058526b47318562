/// <summary>
/// Co-op revive: the host, having chosen to continue, has every player revive their characters.
/// </summary>
public class CoopReviveController
{
	public CoopGameplayController coopGameplayController;

	/// <summary>
	/// Only the host asks; every player, the host too, then revives through ReviveCharacters.
	/// </summary>
	public void AskPlayersToReviveCharacters()
	{
		CoopPlayerControllerUNET localPlayer = LobbyManager.Instance.GetLocalPlayer();
		if (LobbyManager.Instance.isHost && localPlayer != null)
		{
			localPlayer.CallRpcReviveCharacters();
		}
	}

	public void ReviveCharacters()
	{
		if (coopGameplayController != null)
		{
			coopGameplayController.ReviveCharacters();
		}
	}
}
