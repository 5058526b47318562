/*
 * Shows player counts for the easy, normal and hard lobbies of a special event. The lobby service
 * maps each level entry that has a level id to a room id, which is looked up in the given counts.
 * Rooms without a count are skipped; a match activates the lobby whose difficulty name equals the
 * entry's difficulty string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LobbyCountItem : MonoBehaviour
{
    public GameObject easyLobby;
    public GameObject normalLobby;
    public GameObject hardLobby;

    public Text easyLobbyCount;
    public Text normalLobbyCount;
    public Text hardLobbyCount;

    public void Init(SpecialEventsVO specialVO, Dictionary<string, int> lobbyCounts)
    {
        foreach (var i in specialVO.LevelData) {
            if (i == null || string.IsNullOrEmpty(i.level_id))
                continue;
            string roomId = ApiHandleService<LobbyService>.Instance.GetLevelRoomId(i.level_id, i.difficulty);
            if (!lobbyCounts.ContainsKey(roomId))
                continue;

                // Lobbies are only ever switched on here, so one left active by an earlier call
                // stays visible. A later entry of the same difficulty overwrites the count text,
                // and an unknown difficulty string is ignored.
                if (i.difficulty == SpecialEventDifficulty.easy.ToString()) {
                    easyLobby.SetActive(true);
                    easyLobbyCount.text = lobbyCounts[roomId].ToString();
                }
                else if (i.difficulty == SpecialEventDifficulty.normal.ToString()) {
                    normalLobby.SetActive(true);
                    normalLobbyCount.text = lobbyCounts[roomId].ToString();
                }
                else if (i.difficulty == SpecialEventDifficulty.hard.ToString()) {
                    hardLobby.SetActive(true);
                    hardLobbyCount.text = lobbyCounts[roomId].ToString();
                }
            
        }
    }
}
