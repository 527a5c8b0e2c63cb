using System;

namespace _Core
{
    /// <summary>
    /// An entity's inventory: database items and script-defined quest items.
    /// </summary>
    public class ItemCarrierComponent
    {
        public void Add(string itemName)
        {
            throw new NotImplementedException("ItemCarrierComponent.Add");
        }

        public void Add(string itemName, int count)
        {
            throw new NotImplementedException("ItemCarrierComponent.Add");
        }

        public void Add(string key, string kind, string description, string iconSpriteName)
        {
            throw new NotImplementedException("ItemCarrierComponent.Add");
        }

        public bool ContainsKey(string key)
        {
            throw new NotImplementedException("ItemCarrierComponent.ContainsKey");
        }

        public void Remove(string key)
        {
            throw new NotImplementedException("ItemCarrierComponent.Remove");
        }
    }
}
