/*
 * Enumerates the sound effects a caller can request by name.
 */
namespace ZalvoTec.Skia.Enums
{
    public enum SoundEffect
    {
        Button,
        Main,
        Victory,
        Defeat,
        Death,
        EnemyDeath,
        Cut,
        Swipe,
        
    }
}
