/*
 * Keys for VariantContainer lookups; each member's name, via ToString, is the string key looked
 * up.
 */
namespace _Core
{
    public enum VariantCommonNames
    {
        kind,
        player_name_key,
        image_name,
        name,
        description,
        player_description,
        EntityDefaultPatrolSpeed,
        SpeedSlow,
        Speed,
    }
}
