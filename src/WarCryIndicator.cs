/*
 * Turns the particle emission on or off to match whether the unit passed to Init has a war cry and
 * is alive, and flips it only when the two disagree.
 */
using UnityEngine;

public class WarCryIndicator : MonoBehaviour {

    public ParticleSystem particle;
    private OpponentUnit unit;

    public void Init(OpponentUnit unit)
    {
        this.unit = unit;
    }

    void Update () {

        if ((particle.enableEmission && (!unit.HasWarCry || unit.IsDead)) ||
            (!particle.enableEmission && unit.HasWarCry && !unit.IsDead)) {
            particle.enableEmission = !particle.enableEmission;
        }
    }
}
