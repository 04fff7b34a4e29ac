namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    public enum PropertyPollerState
    {
        NotStarted,
        Working,
        Stopped,
        Crashed
    }

    public delegate void PropertyValueChangedHandler(object sender, SimpleEvent e);
}
