namespace Alretra.Rabbit.Graphics
{
    /// <summary>
    /// Marks a class whose static Preload(ContentManager) and Unload() the Preloader calls
    /// </summary>
    public interface IPreload
    {
    }
}
