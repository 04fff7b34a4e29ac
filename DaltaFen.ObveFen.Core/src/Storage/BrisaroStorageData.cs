/*
 * Root object stored for the sessions. OpenSession increments CurrentSessionId before building the
 * session, so on fresh data, where the counter is 0, the first session gets Id 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DaltaFen.ObveFen.Core.Storage
{
	[Serializable()]
	public class BrisaroStorageData
	{
		[XmlElement()]
		public int CurrentSessionId { get; set; }

		[XmlElement]
		public DateTime LastReviseDate { get; set; }

		[XmlElement()]
		public List<Session> Sessions { get; set; }

		public BrisaroStorageData()
		{
			CurrentSessionId = 0;
			LastReviseDate = DateTime.Now;
			Sessions = new List<Session>();
		}

		public Session OpenSession()
		{
			CurrentSessionId++;
			var session = new Session(CurrentSessionId);
			Sessions.Add(session);
			return session;
		}
	}
}
