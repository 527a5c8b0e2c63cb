/*
 * Chapter identifiers. Ch5, Ch6 and Ch7 are aliases with the same values as ChapterType_4,
 * ChapterType_5 and ChapterType_6.
 */
namespace _Core
{
    public enum ChapterType
    {
        ChapterType_0,
        ChapterType_1,
        ChapterType_2,
        ChapterType_3,
        ChapterType_4,
        ChapterType_5,
        ChapterType_6,
        Ch5 = ChapterType_4,
        Ch6 = ChapterType_5,
        Ch7 = ChapterType_6,
    }
}
