using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 3D stage of the evolve scene: it holds the item's model and the particles; at the model swap
/// the evolved item's model replaces the base one.
/// </summary>
public abstract class EvolveItemEnvironmentController<ItemClass> : MonoBehaviour where ItemClass : PlayerItemRO
{
    public UnityEvent OnShowBaseItem = new UnityEvent();
    public UnityEvent OnShowEvolveItem = new UnityEvent();

    [Tooltip("Parent of the item's model")]
    public GameObject itemContainer;
    public ParticleSystem fadingWhiteParticle;
    public ParticleSystem showBaseItemParticle;
    public ParticleSystem showEvolveItemParticle;

    protected ItemClass baseItem;
    protected ItemClass evolveItem;
    protected GameObject itemModel;

    public void SetupEnvironment(ItemClass baseItem, ItemClass evolveItem)
    {
        this.baseItem = baseItem;
        this.evolveItem = evolveItem;
        ReplaceModel(baseItem);
    }

    /// <summary>
    /// The model of the item, placed in itemContainer; null when the item has no model.
    /// </summary>
    protected abstract GameObject CreateItemModel(ItemClass item);

    public void PlayFadingWhiteParticle(float delay)
    {
        StartCoroutine(PlayParticleAfter(fadingWhiteParticle, delay));
    }

    public void PlayShowBaseItemParticle()
    {
        PlayParticle(showBaseItemParticle);
    }

    public void ChangeToEvolveItemModel(float delayBeforeParticle)
    {
        ReplaceModel(evolveItem);
        StartCoroutine(PlayParticleAfter(showEvolveItemParticle, delayBeforeParticle));
    }

    void ReplaceModel(ItemClass item)
    {
        if (itemModel != null)
        {
            Destroy(itemModel);
        }
        itemModel = CreateItemModel(item);
    }

    IEnumerator PlayParticleAfter(ParticleSystem particle, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayParticle(particle);
    }

    void PlayParticle(ParticleSystem particle)
    {
        if (particle != null)
        {
            particle.Play();
        }
    }
}
