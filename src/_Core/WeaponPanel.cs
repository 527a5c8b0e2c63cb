namespace _Core
{
    /// <summary>
    /// The HUD's weapon display; a scripted weapon change highlights it for a moment.
    /// </summary>
    public class WeaponPanel
    {
        public const int HighlightTime = 1000;

        public int highlightRemaining;

        public void OnChangeWeapon(int slide)
        {
            highlightRemaining = HighlightTime;
        }
    }
}
