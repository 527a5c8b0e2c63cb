/*
 * Text drawing flags; Centred, TEXT_ALIGN_CENTER and Align equal Centered, and Shadow is 3,
 * setting both low bits.
 */
namespace _Core
{
    [System.Flags]
    public enum TextProperties
    {
        Regular = 0,
        Centered = 1,
        Centred = Centered,
        TEXT_ALIGN_CENTER = Centered,
        ShadowLeftAligned = 2,
        Shadow = Centered | ShadowLeftAligned,
        DROP_SHADOW = Shadow,
        Align = Centered,
        SetOriginTopLeft = 8,
    }
}
