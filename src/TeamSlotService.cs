/*
 * Keeps named team line-ups, by default "pve", held by UserService. A character can be placed at a
 * position, stored teams are written to and read from a local file, and per-team settings are
 * looked up. SetTeammate changes the list in memory and then writes it locally when the team's
 * settings ask for it. The hand-built JSON that SaveTeamOnLocal writes is the same text that
 * GetTeamFromLocalStorage maps back into CharacterTeamVO objects.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class TeamSlotService : ApiHandleService<TeamSlotService>
{
        /// <summary>
        /// Places the character at the given index in one of three ways. If the index is past the
        /// end, the character is appended. If the character is already in the team, it swaps places
        /// with the current occupant. Otherwise the character replaces the occupant.
        /// </summary>
        public void SetTeammate(string characterId, int position, string teamName = "pve")
        {
                CharacterTeamVO teamie = new CharacterTeamVO();
                List<CharacterTeamVO> team = UserService.GetTeam(teamName);
                teamie.cuid = characterId;
                teamie.team_position = position;
                if (position > team.Count - 1)
                {
                        team.Add(teamie);
                        
                }
                else if (this.FindTeammateById(teamie.cuid, teamName) != null)
                {
                        // Example: team [A,B,C] and SetTeammate(C, 0). C is found at index 2, so A
                        // moves to index 2 and a new entry for C takes index 0, giving [C,B,A].
                        CharacterTeamVO tmp = new CharacterTeamVO();
                        tmp = team[position];
                        tmp.team_position = this.FindTeammatePositionByID(teamName, teamie.cuid);
                        team[this.FindTeammatePositionByID(teamName, teamie.cuid)] = tmp;
                        team[position] = teamie;
                        
                }
                else
                {
                        UserService.GetTeam(teamName)[position] = teamie;
                }
                
                if (this.IsSaveLocal(teamName)) { this.SaveTeamOnLocal(teamName); }
                if (this.IsSaveToBackend(teamName))
                {
                }
        }

        public CharacterTeamVO FindTeammateById(string characterId, string teamName = "pve")
        {
                List<CharacterTeamVO> teams = UserService.GetTeam(teamName);
                CharacterTeamVO result = null;

                foreach (CharacterTeamVO t in teams)
                {
                        if (t.cuid == characterId)
                        {
                                result = t;
                                break;
                        }
                }

                return result;
        }

        /// <summary>
        /// Returns the index of the last matching entry, or int.MaxValue when the character is not
        /// in the team.
        /// </summary>
        public int FindTeammatePositionByID(string teamName, string characterID)
        {
                List<CharacterTeamVO> teams = UserService.GetTeam(teamName);
                int result = int.MaxValue;

                for (int index = 0; index < teams.Count; index++)
                {
                        if (teams[index].cuid == characterID)
                        {
                                result = index;
                        }
                }

                return result;
        }


        /// <summary>
        /// Writes the team as a JSON array. For example, two members give
        /// [{"cuid":"a","team_position":0},{"cuid":"b","team_position":1}], while an empty team
        /// writes an empty string because the loop never runs.
        /// </summary>
        public void SaveTeamOnLocal(string teamName)
        {

                string key = teamName + "TeamKey";
                List<CharacterTeamVO> team = UserService.GetTeam(teamName);

                LocalDataService ds = Singleton<LocalDataService>.Instance;
                string teamData = string.Empty;

                for (int i = 0; i < team.Count; i++)
                {
                        if (i == 0)
                        {
                                teamData += "[";
                        }
                        teamData += "{\"cuid\":\"" + team[i].cuid + "\",\"team_position\":" + team[i].team_position + "}";
                        if (i != team.Count - 1)
                        {
                                teamData += ",";
                        }
                        else
                        {
                                teamData += "]";
                        }
                }
				// The key teamName+"TeamKey" and the file teamName+"TeamData" must match the names
				// GetTeamFromLocalStorage reads.
				ds.SetValueToFile(key,teamData,teamName+"TeamData",LocalFileMode.Update);
        }

        // Character team has been updated
        protected void OnTeamUpdated(APIRequestClass.BackendResult backendResult, string resultData)
        {
                switch (backendResult)
                {
                        case APIRequestClass.BackendResult.Success:
                                ConsoleLog.Log("DoCallback >> Success");
                                break;

                        case APIRequestClass.BackendResult.Fail:
                                ConsoleLog.Log("DoCallback >> Fail");
                                break;

                        case APIRequestClass.BackendResult.Warning:
                                ConsoleLog.Log("DoCallback >> Warning");
                                break;
                }
        }


        
        public bool IsSaveToBackend(string teamName)
        {
                return GameContentService.Instance.GetTeamSettings(teamName).Save_to_backend;
        }

        public bool IsSaveLocal(string teamName)
        {
                return GameContentService.Instance.GetTeamSettings(teamName).Save_to_local;
        }
        public int GetTeamCapacity(string teamName = "pve")
        {
			return GameContentService.Instance.GetTeamSettings(teamName).capacity;
        }


        /// <summary>
        /// Loads the stored team into UserService. A missing or empty stored string leaves the team
        /// in memory as it is, including after an empty team was saved.
        /// </summary>
        public void GetTeamFromLocalStorage(string teamName)
        {
                string key = teamName + "TeamKey";
                string file = teamName + "TeamData";
                LocalDataService ds = Singleton<LocalDataService>.Instance;
                string result = ds.GetStringFromFile(key,file);
                if (result != null && result.Length > 0)
                {
                        UserService.Instance.SetTeam(JsonMapper.ToObject<List<CharacterTeamVO>>(result), teamName);
                }

        }
}
