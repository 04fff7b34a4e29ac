/*
 * Declares an empty marker interface with no members for implementers.
 */
namespace DaltaFen.ObveFen.Interface
{
	public interface IStorableEvent
	{
	}
}
