public class CharacterTeamVO
{
        public string cuid;
        public int team_position;

        public CharacterTeamVO()
        {
        }

}
