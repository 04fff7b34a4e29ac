/*
 * Declares saving events of any storable type and reading one back as the same type, wrapped in
 * EventInfo.
 */
namespace DaltaFen.ObveFen.Interface
{
	public interface IEventRepository
	{
		void SaveEvent<T>(T eventData) where T : IStorableEvent;

		EventInfo<T> GetLastEvent<T>() where T : IStorableEvent;
	}
}
