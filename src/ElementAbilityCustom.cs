using UnityEngine;
using System.Collections.Generic;

public class ElementAbilityCustom : BaseElementAbility {

	/// <summary>
	/// This ability has custom code for more complicated 
	/// Area of Effect.
	/// </summary>
	/// <param name="abilityVO">Ability VO.</param>
	public ElementAbilityCustom(ElementAbilityVO abilityVO) : base(abilityVO){
	}

	/// <summary>
	/// Each part adds its own cells onto one list, so cells where parts overlap may appear more
	/// than once.
	/// </summary>
	protected override List<IntVector2> GetAreaOfEffect (IntVector2 targetPosition, IntVector2 boardDimension, List<IntVector2> obstaclePositions){		
		List<IntVector2> result = new List<IntVector2> ();
		AOEPart[] AOEParts = abilityVO.GetAOEParts ();
		if (AOEParts != null && AOEParts.Length > 0) {
			foreach(AOEPart part in AOEParts){
				AddAOEPosition (result, part, targetPosition, boardDimension, obstaclePositions);
			}
		}
		return result;
	}
		

	private void AddAOEPosition(List<IntVector2> result, AOEPart part, IntVector2 startPosition, IntVector2 boardDimension, List<IntVector2> obstaclePositions){
		//Get part start position from original start position + offset
		startPosition += part.GetInvertedOffset ();
		// A negative length in data is treated as its size, which also changes the stored part.
		part.length = Mathf.Abs (part.length);
		if (part.type == AOEPartType.Area) {
			// Area parts fill around their start; any other part type traces a line in the part's
			// inverted direction.
			FillArea (startPosition, boardDimension, obstaclePositions, result, part.length);
		} else {
			//Trace along the part's direction
			DoTrace (startPosition, boardDimension, obstaclePositions, result, part.length, part.GetInvertedDirection ());
		}
	}
}
