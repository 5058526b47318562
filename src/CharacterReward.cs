/*
 * Reward card for a character, built from the "CharacterReward" prefab through CharacterButton's
 * factory; SetText titles it "New!" for a new character and "Grade Up!" otherwise.
 */
using UnityEngine;

public class CharacterReward :  CharacterButton
{
    public static CharacterReward CreateObject(GameObject parent)
    {
        prefabName = "CharacterReward";
        return CreateButton<CharacterReward>(parent);
    }

    public void SetText(bool isNew)
    {
        if (isNew)
        {
            title.text = Util.GetWord("new", "New!");
        }
        else
        {
            title.text = Util.GetWord("grade_up", "Grade Up!");
        }
    }
}
