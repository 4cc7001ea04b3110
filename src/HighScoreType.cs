/*
 * Five values, Local through WorldBest, numbered 0 to 4.
 */
namespace FireFire
{
    public enum HighScoreType
    {
        Local       ,
        LastHour    ,
        LastDay     ,
        LastWeek    ,
        WorldBest   ,
    }
}
