/*
 * Represents one board cell with its grid position, its board, one main content unit, a list of
 * extra units and a disabled flag. Setting ContentUnit raises OnUnitChanged with the new and
 * previous unit. CanContain and GetContentWorldPosition consult the extra units to decide whether
 * a character may enter and how high the content sits.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSlot : MonoBehaviour
{
	private TeamBoardController board;

	private IntVector2 position;
	public delegate void OnUnitChangedHandler (UnitSlot sender, BaseGameUnit newUnit, BaseGameUnit oldUnit);

	public event OnUnitChangedHandler OnUnitChanged;
	
	private BaseGameUnit contentUnit;

	private bool isDisabled = false;

	private UnitSlotAppearanceController appearance;
	
	private List<BaseGameUnit> extraUnits = new List<BaseGameUnit>();
	
	public bool IsDisabled
	{
		get
		{
			return isDisabled;
		}
	}

	public IntVector2 Position
	{
		get
		{
			return position;
		}
	}

	public bool isSlotEmpty()
	{
		return contentUnit == null;
	}
	[HideInInspector]
	public BaseGameUnit ContentUnit
	{
		// The event fires on every assignment, even when the same unit is assigned again.
		set
		{
			BaseGameUnit prevUnit = contentUnit;
			contentUnit = value;

			if(OnUnitChanged != null) {
                OnUnitChanged.Invoke(this, contentUnit, prevUnit);
            }
        }
		get
		{
			return contentUnit;
		}
	}

	public List<BaseGameUnit> ExtraUnits
	{
		get
		{
			return extraUnits;			
		}
	}

	public bool ContainUnit(BaseGameUnit unit)
	{		
		return ContentUnit == unit || ExtraUnits.Contains(unit);
	}

	public void SetBoard (TeamBoardController board) {
		this.board = board;
	}

	public void SetPosition (IntVector2 position) {
		this.position = position;
	}

	/// <summary>
	/// A disabled slot accepts nothing. A character unit is refused if any blocking obstacle among
	/// the extra units does not make it immune. Every other unit is accepted by an enabled slot.
	/// </summary>
	public bool CanContain (BaseGameUnit unit) {
		if(isDisabled) {
			return false;
		}

		BaseCharacterUnit gameUnit = unit as BaseCharacterUnit;

		if(gameUnit != null) {		
			foreach(BaseGameUnit obstacleUnit in ExtraUnits) {
				if(obstacleUnit as IObstacle != null) {
					var blockingUnit = obstacleUnit as BlockingObstacleUnit;
					if ((blockingUnit != null) && !blockingUnit.IsCharacterImmune(gameUnit))
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	public Vector3 GetWorldPosition() {
		// The world X depends on both column and row, while Z depends only on the row.
		float x = board.GetWorldX(position.x, position.y);
		float z = board.GetWorldZByRow(position.y);
		return new Vector3(x, transform.position.y, z);
	}

	public Vector3 GetContentWorldPosition () {
		Vector3 position = GetWorldPosition();

		foreach(BaseGameUnit containingUnit in ExtraUnits) {
			BlockingObstacleUnit blockingUnit = containingUnit as BlockingObstacleUnit;
			if(blockingUnit != null) {
				// The content sits on top of the highest blocking obstacle, but never below the
				// slot's own height.
				position.y = Mathf.Max(position.y, blockingUnit.GetWorldY());
			}
		}
		return position;
	}

	public void SetDisable(bool disable) {
		isDisabled = disable;
		gameObject.SetActive(!disable);
	}

	public UnitSlotAppearanceController Appearance
	{
		get { return appearance; }
	}

	void Awake() {
		appearance = GetComponent<UnitSlotAppearanceController>();
	}
}
