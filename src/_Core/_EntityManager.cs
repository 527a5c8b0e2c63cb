/*
 * Named integers whose values are set explicitly rather than counted up from zero.
 */
namespace _Core
{
    public enum _EntityManager
    {
        ENEMIES = 6,
        ENEMIES_ALLIES = 7,
        UI_CREDITS = 25,
        UI_CREDITS2 = 26,
    }
}
