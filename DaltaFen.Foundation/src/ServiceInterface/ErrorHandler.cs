/*
 * Callback signature carrying an ErrorDescription; IService.OnError is declared with it.
 */
namespace DaltaFen.Foundation.ServiceInterface
{
    public delegate void ErrorHandler(ErrorDescription error);
}
