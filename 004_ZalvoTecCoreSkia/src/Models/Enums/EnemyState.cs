namespace ZalvoTec.Core.Skia.Models.Enums
{
    /// <summary>
    /// Represents the state in which the enemy can be.
    /// </summary>
    public enum EnemyState
    {
        /// <summary>
        /// The enemy is moving or just has been spawned.
        /// </summary>
        Move,

        /// <summary>
        /// The enemy has been killed or has killed the player.
        /// </summary>
        Die
    }
}
