/*
 * Defines a serializable pairing of chest type and prefab, and a chest unit that holds a reward
 * set by Init and hands it once to a player character.
 */
using UnityEngine;

[System.Serializable]
public class ChestPrefab {

    public ChestTypeEnum    chestType;
    public GameObject       prefab;

}

public class ChestUnit : BaseGameUnit, ICollectible {

    private ChestReward     reward;

    public GameObject       parent;
    public GameObject       staticChestHolder;
    public GameObject       effectNode;

    public delegate void RewardCollectedHandler (ChestUnit sender);
    public event RewardCollectedHandler OnRewardCollected;

    public void Init (ChestReward reward) {
        this.reward = reward;
    }

    public bool IsCollected () {
        // A chest counts as collected once its reward is null, whether it was handed over or never
        // set by Init.
        return reward == null;
    }

    public void AddToCharacter(BaseCharacterUnit character) {
        PlayerCharacterUnit playerCharacterUnit = character as PlayerCharacterUnit;

        if (reward != null && playerCharacterUnit != null) {
            playerCharacterUnit.AddChestReward(reward);
            reward = null;
        }

        // Non-player characters leave the reward in place; once it is gone, a listener handles
        // cleanup, otherwise the chest destroys itself.
        if (reward == null) {
            if (OnRewardCollected != null) {
                OnRewardCollected.Invoke(this);
            } else {
                Destroy(gameObject);
            }
        }
    }

    protected override void OnDestroy () {
        if (parent != null) {
            Destroy(parent);
        }
        base.OnDestroy();
    }
}
