/*
 * A damageable wall that reacts only to attackers whose flags contain flagToBreak. When that flag
 * is present it explodes through its Explodable and triggers an ExplosionForce at its position.
 */
using UnityEngine;
using DrareTor;

public class BreakableWall : DamageTaker
{
	public string flagToBreak = "TNT";

	private void OnEnable()
    {
	}

	private void OnDrawGizmosSelected()
	{

	}

	public override void TakeDamage(EnemyAIAttackCollider Agressor, bool agressorOnRight)
    {
		if (Agressor.flags.Contains(flagToBreak))
        {
			Explodable explode = GetComponent<Explodable>();
			explode.explode();

			ExplosionForce ef = FindObjectOfType<ExplosionForce>();
			if (ef != null)
			{
				ef.doExplosion(this.transform.position);
			}
		}
	}
}
