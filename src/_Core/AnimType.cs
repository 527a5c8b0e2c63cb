/*
 * Lists the animations an entity's upper body can be set to; Idle is the only one.
 */
namespace _Core
{
    public enum AnimType
    {
        Idle,
    }
}
