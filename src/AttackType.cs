namespace ConqueringOneself
{
    /// <summary>
    /// Which counter answers a move: counterphysical answers Physical, countermagical answers Magic.
    /// </summary>
    public enum AttackType
    {
        Physical, Magic
    }
}
