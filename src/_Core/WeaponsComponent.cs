/*
 * Keeps an entity's weapon keys without duplicates, an index into them for the weapon in hand, and
 * one ammo count; the current weapon's data comes from VariantDB by its key.
 */
using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// The weapons an entity carries, the one in hand, and the ammo.
    /// </summary>
    public class WeaponsComponent
    {
        List<string> weapons = new List<string>();
        int current;

        public int Ammo;

        public WeaponsComponent(Entity _owner, string weaponDbKey)
        {
            // The list always holds at least this weapon, and it starts as the current one.
            AddWeapon(weaponDbKey);
        }

        public void AddWeapon(string weaponDbKey)
        {
            if (!weapons.Contains(weaponDbKey))
            {
                weapons.Add(weaponDbKey);
            }
        }

        public void AddAmmo(int amount)
        {
            Ammo += amount;
        }

        public int NumWeapons()
        {
            return weapons.Count;
        }

        public void ChangeWeaponByIndex(int index)
        {
            // Any index wraps into range, negatives too: with 3 weapons, -1 gives 2 and 4 gives 1.
            current = (index % weapons.Count + weapons.Count) % weapons.Count;
        }

        public bool HasWeapon(string weaponDbKey)
        {
            return weapons.Contains(weaponDbKey);
        }

        public int CurrentIndex
        {
            get { return current; }
        }

        public string CurrentWeapon
        {
            get { return weapons[current]; }
        }

        public VariantContainer CurrentVariant
        {
            get { return (GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(CurrentWeapon); }
        }
    }
}
