/*
 * Shows a reusable "block" effect over a unit each time an HP change on that unit reports a
 * blocked attack. Init must run before any blocks occur: it creates the single effect instance,
 * hides it and subscribes to the unit's OnHPChanged. OnDestroy removes the subscription.
 */
using UnityEngine;

public class PROCAttackController : MonoBehaviour
{
  public GameObject blockAttackPrefab;
  private GameObject spawnContainer;
  private BaseCharacterUnit unit;
  private Vector3 containerPosition;
  private GameObject blockAttackEffect;
  
  public void Init(BaseCharacterUnit unit, GameObject blockPrefab, GameObject unitCollider)
  {
      spawnContainer = unitCollider;
      this.unit = unit;
    blockAttackPrefab = blockPrefab;
    // One instance is created per controller and reused for every block, not spawned per hit.
    blockAttackEffect = Instantiate(blockAttackPrefab, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
        Util.SetActive(blockAttackEffect, false);
        unit.OnHPChanged += OnHPChanged;
  }

    private void OnHPChanged(IHealthChanged sender, int newHP, int oldHP, int maxHP, int originalChange, AttackInfo attackSpec)
    {
        BaseGameUnit unit = sender as BaseGameUnit;
        if (unit == null)
        {
            return;
        }

        if (attackSpec.isBlocked)
        {
            ShowBlockAttackEffect(unit);            
        }
    }

    /// <summary>
    /// Places the effect slightly above the collider object's position. Deactivating an already
    /// active effect before reactivating it means a block that lands while the effect is still
    /// showing triggers a fresh activation.
    /// </summary>
    private void ShowBlockAttackEffect(BaseGameUnit unit)
    {
        blockAttackEffect.transform.position = spawnContainer.transform.position;
        blockAttackEffect.transform.position += new Vector3(0f, 0.1f, 0f);

        if (blockAttackEffect.activeSelf)
        {
            Util.SetActive(blockAttackEffect, false);
        }
        Util.SetActive(blockAttackEffect, true);
    }

    void OnDestroy()
    {
        if (unit != null)
        {
            unit.OnHPChanged -= OnHPChanged;
        }
    }
}
