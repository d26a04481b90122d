namespace DrareTor
{
    /// <summary>
    /// Grants experience to the aggressor when a hit leaves life at zero or below, once, through
    /// the base.
    /// </summary>
    public class PursuerAttackerBurnerEnemy : EnemyBase {

        public override void TakeDamage(EnemyAIAttackCollider Agressor, bool FromRight)
        {
            base.TakeDamage(Agressor, FromRight);
        }
    }
}
