/*
 * Parameterless void delegate taken by InvocationHandler.CallAsync.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    public delegate void InvokationDelegate();
}
