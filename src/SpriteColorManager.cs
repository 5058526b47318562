/*
 * Holds colour tables set in the inspector and maps rarity, frame, button and stat enums to slots
 * in them. Access goes through a static instance that the first awakened copy claims and keeps
 * across scene loads. Each getter reads a fixed slot, so every array must be filled up to the
 * highest slot it uses.
 */
using UnityEngine;

public class SpriteColorManager : MonoBehaviour {
	public Color[] spriteColors;
	public Color[] characterFrameColors;
	public Color[] equipmentFrameColors;
	public Color[] statTextColor;

	public static SpriteColorManager instance;
	// Use this for initialization
	public void Awake () {
		// Later copies remove only this component, not their GameObject, and the first copy stays
		// as the instance.
		if(instance == null){
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}else{
			Destroy(this);
		}
	}
	
	/// <summary>
	/// Rarities map to slots 0 to 4 in order, and any other value falls back to slot 0, the Normal
	/// colour.
	/// </summary>
	public Color GetEquipmentFrameColor(EquipmentInfoVO.ItemRarity rareType){
		switch(rareType){
			case EquipmentInfoVO.ItemRarity.Normal:
				return this.equipmentFrameColors[0];
			
			case EquipmentInfoVO.ItemRarity.Rare:
				return this.equipmentFrameColors[1];
				
			case EquipmentInfoVO.ItemRarity.Veryrare:
				return this.equipmentFrameColors[2];
				
			case EquipmentInfoVO.ItemRarity.Legendary:
				return this.equipmentFrameColors[3];

			case EquipmentInfoVO.ItemRarity.Unique:
				return this.equipmentFrameColors[4];
		}
		
		return this.equipmentFrameColors[0];
	}
	
	public Color GetCharacterFrameColor(CharacterFrameColors color){
		switch(color){
			case CharacterFrameColors.character_frame_fire:
				return this.characterFrameColors[0];
			
			case CharacterFrameColors.character_frame_water:
				return this.characterFrameColors[1];
				
			case CharacterFrameColors.character_frame_wood:
				return this.characterFrameColors[2];
				
			case CharacterFrameColors.character_frame_add:
				return this.characterFrameColors[3];
		}
		
		// Unlisted values fall back to slot 3, the same slot as character_frame_add.
		return this.characterFrameColors[3];
	}
	
	public Color GetButtonColor(SpriteColor color){
		switch(color){
			case SpriteColor.spriteGreen:
				return this.spriteColors[0];
				
			case SpriteColor.spriteRed:
				return this.spriteColors[1];
				
			case SpriteColor.spriteBlue:
				return this.spriteColors[2];
				
			case SpriteColor.spriteGray:
				return this.spriteColors[3];
			
			case SpriteColor.alpha_50:
				return this.spriteColors[4];
		}
		
		// An unmapped colour logs an error and returns white instead of throwing.
		Debug.LogError("Sprite color doesn't exist");
		return Color.white;
	}
	
	public Color GetStatTextColor(StatColor color){
		// The enum's numeric value is used directly as the index, so StatColor values must follow
		// the order of statTextColor.
		int _colorIndex = (int)color;
		return this.statTextColor[_colorIndex];
	}
}
