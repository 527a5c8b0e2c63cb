/*
 * Difficulty levels in rising order, with Easy as the default value 0.
 */
namespace _Core
{
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
    }
}
