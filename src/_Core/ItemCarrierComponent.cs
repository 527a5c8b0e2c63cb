using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// An inventory: items by key, with their kind, description, icon and count.
    /// </summary>
    public class ItemCarrierComponent
    {
        public class Item
        {
            public string Key;
            public string Kind;
            public string Description;
            public string Icon;
            public int Count;
        }

        public List<Item> Items = new List<Item>();

        Item Find(string key)
        {
            return Items.Find(i => i.Key == key);
        }

        /// <summary>
        /// One item defined in the entity database.
        /// </summary>
        public void Add(string itemName)
        {
            Add(itemName, 1);
        }

        public void Add(string itemName, int count)
        {
            Item item = Find(itemName);
            if (item == null)
            {
                VariantContainer variant = (GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(itemName);
                item = new Item();
                item.Key = itemName;
                item.Kind = variant.GetString(VariantCommonNames.kind);
                item.Description = variant.GetString(VariantCommonNames.name);
                item.Icon = variant.Values["Icon"];
                Items.Add(item);
            }
            item.Count += count;
        }

        /// <summary>
        /// A quest item made by a script, e.g. a key or a keycard.
        /// </summary>
        public void Add(string key, string kind, string description, string iconSpriteName)
        {
            Item item = Find(key);
            if (item == null)
            {
                item = new Item();
                item.Key = key;
                Items.Add(item);
            }
            item.Kind = kind;
            item.Description = description;
            item.Icon = iconSpriteName;
            item.Count = 1;
        }

        public bool ContainsKey(string key)
        {
            return Find(key) != null;
        }

        public int Count(string key)
        {
            Item item = Find(key);
            return item == null ? 0 : item.Count;
        }

        /// <summary>
        /// Removes the whole item; nothing happens when it isn't carried.
        /// </summary>
        public void Remove(string key)
        {
            Items.RemoveAll(i => i.Key == key);
        }

        /// <summary>
        /// Uses one of a counted item; false when none is left.
        /// </summary>
        public bool UseOne(string key)
        {
            Item item = Find(key);
            if (item == null)
            {
                return false;
            }
            item.Count--;
            if (item.Count <= 0)
            {
                Items.Remove(item);
            }
            return true;
        }
    }
}
