/*
 * Applies a particle effect's hit to the enemies and bosses its particles touch, at most once per
 * target for this component's lifetime. OnParticleCollision checks the layer of the object that
 * was hit. On the Enemy layer the EnemyController is taken from that object's parent; on the Boss
 * layer the BossController is taken from the object itself. An ebabax effect subtracts BaseDamage,
 * and a freeze effect calls Freeze with FrozeCooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class PartController : MonoBehaviour
{
    public tWeapons TypeAOE;
    public AudioClip aAOE;
    public int BaseDamage = 100;
    public float FrozeCooldown = 5;
    /// <summary>
    /// Separate lists per effect and target kind record who was already hit, so many particles
    /// striking one target still damage or freeze it once.
    /// </summary>
    private List<EnemyController> DamagedEnemy = new List<EnemyController>();
    private List<BossController> DamagedBoss = new List<BossController>();
    private List<EnemyController> FrozenEnemy = new List<EnemyController>();
    private List<BossController> FrozenBoss = new List<BossController>();

    void OnParticleCollision(GameObject Explosion)
    {
        if (Explosion.layer == LayerMask.NameToLayer("Enemy"))
        {
            if (TypeAOE == tWeapons.ebabax)
            {
                EnemyController EC = Explosion.transform.parent.GetComponent<EnemyController>();
                if (!DamagedEnemy.Contains(EC))
                {
                    DamagedEnemy.Add(EC);
                    // Damage is passed as a negative HP change; with BaseDamage 100 the target
                    // loses 100 HP.
                    EC.ChangeHP(-BaseDamage);
                }
            }
            if (TypeAOE == tWeapons.freeze)
            {
                EnemyController EC = Explosion.transform.parent.GetComponent<EnemyController>();
                if (!FrozenEnemy.Contains(EC))
                {
                    FrozenEnemy.Add(EC);
                    EC.Freeze(FrozeCooldown);
                }
            }

        }

        if (Explosion.layer == LayerMask.NameToLayer("Boss"))
        {
            if (TypeAOE == tWeapons.ebabax)
            {
                BossController InBossController = Explosion.GetComponent<BossController>();
                if (!DamagedBoss.Contains(InBossController))
                {
                    DamagedBoss.Add(InBossController);
                    InBossController.ChangeHP(-BaseDamage);
                }
            }

            if (TypeAOE == tWeapons.freeze)
            {
                BossController InBossController = Explosion.GetComponent<BossController>();
                if (!FrozenBoss.Contains(InBossController))
                {
                    FrozenBoss.Add(InBossController);
                    InBossController.Freeze(FrozeCooldown);
                }
            }
        }

    }
}
