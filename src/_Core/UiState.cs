/*
 * States of a UI part; UIMenu colours its selected entry with Selected.
 */
namespace _Core
{
    public enum UiState
    {
        Normal,
        Disabled,
        Hidden,
        Pressed,
        Released,
        Selected,
    }
}
