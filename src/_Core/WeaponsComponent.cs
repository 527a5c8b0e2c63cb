using System;

namespace _Core
{
    /// <summary>
    /// An entity's weapons and ammunition.
    /// </summary>
    public class WeaponsComponent
    {
        public WeaponsComponent(Entity owner, string weaponDbKey)
        {
            throw new NotImplementedException("WeaponsComponent.WeaponsComponent");
        }

        public void AddWeapon(string weaponDbKey)
        {
            throw new NotImplementedException("WeaponsComponent.AddWeapon");
        }

        public void AddAmmo(int amount)
        {
            throw new NotImplementedException("WeaponsComponent.AddAmmo");
        }

        public int NumWeapons()
        {
            throw new NotImplementedException("WeaponsComponent.NumWeapons");
        }

        public void ChangeWeaponByIndex(int index)
        {
            throw new NotImplementedException("WeaponsComponent.ChangeWeaponByIndex");
        }

        public bool HasWeapon(string weaponDbKey)
        {
            throw new NotImplementedException("WeaponsComponent.HasWeapon");
        }
    }
}
