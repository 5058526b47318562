/*
 * Variant that moves the unit to a random cell within the team board's dimensions, using its own
 * teamboardController rather than the inherited field.
 */
using UnityEngine;

public class TestMoveCharactersRandomlyController : TestMoveCharactersController
{
    public TeamBoardController teamboardController;

    protected override IntVector2 NewPosition()
    {
        IntVector2 dimension = teamboardController.Dimension;
        return new IntVector2(Util.GetRandomRange(0, dimension.x), Util.GetRandomRange(0, dimension.y));
    }

    private void Start()
    {
        if (AppConfig.IsProduction)
        {
            Destroy(gameObject);
        }
    }
}
