/// <summary>
/// How a level spreads its enemies' attacks (LevelVO.attackDistribution).
/// </summary>
public class AttackDistribution
{
}
