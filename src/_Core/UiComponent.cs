/*
 * Parts of the UI that GameBase.GetColor pairs with a UiState to pick a colour.
 */
namespace _Core
{
    public enum UiComponent
    {
        Background,
        BackgroundClear,
        SelectedButton,
        border,
        button,
        iconOnText,
        screen,
        text,
    }
}
