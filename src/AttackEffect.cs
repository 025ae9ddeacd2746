namespace ConqueringOneself
{
    /// <summary>
    /// What a move does when it lands. Combat.PerformMove has one case for each value.
    /// </summary>
    public enum AttackEffect
    {
        Damage, Defend, CounterPhysical, CounterMagical, Heal, Drain, Berserker,
        Nullify, RestoreMP, MPDamage, UnblockableDamage, Regeneration, Aura, Reality
    }
}
