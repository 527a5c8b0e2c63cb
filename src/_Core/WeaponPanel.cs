using System;

namespace _Core
{
    /// <summary>
    /// The HUD weapon panel.
    /// </summary>
    public class WeaponPanel
    {
        public void OnChangeWeapon(int slide)
        {
            throw new NotImplementedException("WeaponPanel.OnChangeWeapon");
        }
    }
}
