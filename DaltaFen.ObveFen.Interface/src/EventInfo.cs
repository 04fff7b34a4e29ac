/*
 * Pairs an event payload of any type with an integer id and date; all three stay settable after
 * construction.
 */
using System;


namespace DaltaFen.ObveFen.Interface
{
	[Serializable]
	public class EventInfo<T>
	{
		public int Id { get; set; }
		public T EventData { get; set; }
		public DateTime EventDate { get; set; }

		public EventInfo(int id, T eventData, DateTime eventDate)
		{
			Id = id;
			EventData = eventData;
			EventDate = eventDate;
		}
	}
}
