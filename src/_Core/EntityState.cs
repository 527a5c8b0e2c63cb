namespace _Core
{
    /// <summary>
    /// Whether an entity is drawn, updated, or to be removed from its manager.
    /// </summary>
    public class EntityState
    {
        public bool IsDeleted { get; private set; }
        public bool CanDraw { get; private set; } = true;
        public bool CanUpdate { get; private set; } = true;

        public void deleteMe(bool value)
        {
            IsDeleted = value;
        }

        public void canDraw(bool value)
        {
            CanDraw = value;
        }

        public void canUpdate(bool value)
        {
            CanUpdate = value;
        }
    }
}
