/*
 * Fires a projectile from a player character's position, using the ability's damage multiplier and
 * its obstacle-penetration flag. Init must supply a UnitFactory before the first activation,
 * because activation creates the projectile from it.
 */
using UnityEngine;

public class VerticalProjectileAbility : BaseActiveAbility
{
        private UnitFactory unitFactory;

        public VerticalProjectileAbility(ActiveAbilityVO abilityVO) : base(abilityVO)
        {
                
        }

        public float DamageMultiplier
        {
                get { return (float)abilityVO.multiplier; }
        }

        public bool IsObstaclePenetrate
        {
                // Any positive bool_param1 means the projectile passes through obstacles.
                get { return abilityVO.bool_param1 > 0; }   
        }


        /// <summary>
        /// Returns this, so it can be chained straight after the constructor.
        /// </summary>
        public VerticalProjectileAbility Init(UnitFactory unitFactory)
        {
                this.unitFactory = unitFactory;
                return this;
        }

        public override bool ActivateAbility(BaseCharacterUnit caster)
        {
                PlayerCharacterUnit pcUnit = caster as PlayerCharacterUnit;
                // Non-player casters never reach the base activation and are reported as not
                // activated.
                bool isActivated = pcUnit != null && base.ActivateAbility(caster);

                if (isActivated)
                {
                        ConsoleLog.Log("Ability \"" + abilityVO.id + "\" activated!!!");

                        var projectile = this.unitFactory.CreateProjectileUnit();
                        projectile.Init(caster, DamageMultiplier, IsObstaclePenetrate, -1);
                        projectile.transform.position = caster.transform.position;

                }
                return isActivated;
        }
}
