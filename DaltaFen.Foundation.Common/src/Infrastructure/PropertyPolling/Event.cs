namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    /// <summary>
    /// Базовый класс событий.
    /// </summary>
    public abstract class Event
    {
        protected Event()
        {
        }
    }
}
