/*
 * Fills a fixed list of BuffIcon slots in order for one unit, keeping the shown buffs packed from
 * slot 0 with buffindex at the next free slot. AddBuff skips an ability whose action and damage
 * type match one already shown. Both removal methods collect the abilities to keep, clear every
 * slot with RemoveBuffs and add them back, so their order is kept and gaps close. Player and boss
 * units draw into UI images and opponent units into sprite renderers. Init also registers the
 * controller on an opponent unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffIconController : MonoBehaviour {

	private BaseCharacterUnit unit;
	private int buffindex;

	public GameObject container;
	public List<BuffIcon> buffIcons = new List<BuffIcon>();

	/// <summary>
	/// 로컬 포지션을 부모 원점에 맞게 조정
	/// </summary>
	public void SetPosition(float parentScaleY)
	{
		if(container != null)
		{
			Vector3 localPosition = container.transform.localPosition;
			// Scales the container's y offset by the parent's y scale: y 20 with parentScaleY 0.5
			// becomes 10. Each call scales the current value again.
			localPosition.y *= parentScaleY;
			container.transform.localPosition = localPosition;
		}
	}

	public void Init(BaseCharacterUnit unit)
	{
		this.unit = unit;

		OpponentUnit opponentUnit = (unit as OpponentUnit);
		if(opponentUnit != null) {
			opponentUnit.BuffIconController = this;
		}

		RemoveBuffs();
	}

	public void AddBuff(AbilityGameplayTO ability)
	{
		var sameAbility = buffIcons.Find( x=> x.Ability != null 
			&& x.Ability.AbilityInfo.action == ability.AbilityInfo.action 
			&& x.Ability.AbilityInfo.damage_type == ability.AbilityInfo.damage_type);

		if(sameAbility != null)
		{
			return;
		}

		// When every slot is used, the new buff is dropped rather than replacing one.
		if(buffindex >= buffIcons.Count)
		{
			return;
		}

		// For any other unit type no image is set, but the ability is still stored and the index
		// still advances.
		if(unit is PlayerCharacterUnit || unit is BossUnit)
		{
			buffIcons[buffindex].SetImage(ability.AbilityInfo.GetBuffSrc());
		}
		else if(unit is OpponentUnit)
		{
			buffIcons[buffindex].SetSprite(ability.AbilityInfo.GetBuffSrc());
		}

		buffIcons[buffindex].Ability = ability;

		buffindex++;
	}

    //특정 어빌리티를 대상으로 하고 싶을 때...
	public void RemoveBuff(AbilityGameplayTO ability)
	{
		// Keeps every shown buff whose action or damage type differs, then rebuilds the slots so the remaining
		// icons stay packed from slot 0 with no gaps.
		List<AbilityGameplayTO> abilityList = new List<AbilityGameplayTO>();
		foreach(BuffIcon buffIcon in buffIcons)
		{
			if(buffIcon.Ability == null)
			{
				continue;
			}

			if(ability.AbilityInfo.action != buffIcon.Ability.AbilityInfo.action
				|| ability.AbilityInfo.damage_type != buffIcon.Ability.AbilityInfo.damage_type)
			{
				abilityList.Add(buffIcon.Ability);
			}
		}

		RemoveBuffs();

		foreach(AbilityGameplayTO addTarget in abilityList)
		{
			AddBuff(addTarget);
		}
	}

	public void RemoveBuffs()
	{
		//처음부터 다시 설정
		buffindex = 0;

		foreach(BuffIcon buffIcon in buffIcons)
		{
			buffIcon.Ability = null;

			if(unit is PlayerCharacterUnit || unit is BossUnit)
			{
				buffIcon.SetEmptyImage();
			}
			else if(unit is OpponentUnit)
			{
				buffIcon.SetEmptySprite();
			}
		}
	}

	/// <summary>
	/// 현재 버프들의 타입타입에 따라서 버프 없애기
	/// </summary>
	/// <param name="type">Type.</param>
	public void RemoveBuffsByAbility(RemoveModifierType type)
	{
		List<AbilityGameplayTO> abilityList = new List<AbilityGameplayTO>();

		foreach(BuffIcon buffIcon in buffIcons)
		{
			if(buffIcon.Ability == null)
			{
				continue;
			}

			//dispel 타입
			if(type == RemoveModifierType.Dispel && (buffIcon.Ability.AbilityInfo.CanBeDispelled() == false))
			{
				abilityList.Add(buffIcon.Ability);
			}
			else if(type == RemoveModifierType.Cleanse && (buffIcon.Ability.AbilityInfo.CanBeCleansed() == false))
			{
				abilityList.Add(buffIcon.Ability);
			}
		}

		RemoveBuffs();

		foreach(AbilityGameplayTO addTarget in abilityList)
		{
			AddBuff(addTarget);
		}
	}
}
