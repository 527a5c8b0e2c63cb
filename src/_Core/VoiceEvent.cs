/*
 * Voice events; the members are numbered 0 to 4 in declaration order.
 */
namespace _Core
{
    public enum VoiceEvent
    {
        AllySeesBody,
        CheerThree,
        GENERIC_7,
        TellingPlayerGoSomewhere,
        see_enemy,
    }
}
