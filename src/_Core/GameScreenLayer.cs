/*
 * Named layer values; 1 to 5 have no names here.
 */
namespace _Core
{
    public enum GameScreenLayer
    {
        BackgroundImage = 0,
        LevelAI = 6,
        Level = 7,
        UIText2 = 8,
        UIText = 9,
    }
}
