namespace _Core
{
    /// <summary>
    /// A database loaded from content and kept in GameBase.Database.
    /// </summary>
    public interface IDatabase
    {
        void Validate();
    }
}
