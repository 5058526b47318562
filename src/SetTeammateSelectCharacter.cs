/*
 * Binds this character selection component to the shared set_teammate lesson before base
 * initialization runs.
 */
using UnityEngine;

public class SetTeammateSelectCharacter : SingleTutorialController {

	protected override void Init () {
		SetSingleLessonKey(SetTeammateWorldMapClickCharMenu.TutorialKey);
		
		base.Init();
	}
}
