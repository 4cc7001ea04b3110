/*
 * Five values, StartGame through ExitGame, numbered 0 to 4.
 */
namespace FireFire.UI
{
    public enum MenuAction
    {
        StartGame,
        HighScore,
        Help,
        Upgrade,
        ExitGame,
    }
}
