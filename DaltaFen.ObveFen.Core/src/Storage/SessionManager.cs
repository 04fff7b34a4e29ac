/*
 * Keeps one BrisaroStorageData object in SQLite storage under the key DataId. Every change goes
 * through SaveData, which writes the whole object and then raises DataChanged. currentSession is
 * held in memory only, so after a restart it is null until OpenSession runs. GetCurrentSessionId,
 * AddTransactionInfo and GetOperationNumber need an open session and throw NullReferenceException
 * without one.
 */
using System;
using System.Linq;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Storage;
using DaltaFen.Foundation.Common.Storage.SQL;

namespace DaltaFen.ObveFen.Core.Storage
{ 
	public class SessionManager : ISessionManager
	{
		private readonly IStorage<BrisaroStorageData> storage;
		private Session currentSession;
		/// <summary>
		/// Overwritten in every successful constructor run.
		/// </summary>
		private readonly BrisaroStorageData data = new BrisaroStorageData();

		public event Action DataChanged = () => { };

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		public static readonly int DataId = 1;

		public SessionManager(string filePath)
		{
			try
			{
				storage = new SQLiteStorage<BrisaroStorageData>(filePath, new XmlSerializer());
				// Any stored row is taken to mean that the object exists under DataId.
				if (storage.Count > 0)
				{
					data = storage.GetObject(DataId);
				}
				else
				{
					data = new BrisaroStorageData();
				}
			}
			catch (Exception ex)
			{
				log.Error("Ошибка создания хранилища сессий. ", ex);
				throw;
			}
		}

		public int OpenSession()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			currentSession = data.OpenSession();
			SaveData();
			return currentSession.Id;
		}

		public int GetCurrentSessionId()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			return currentSession.Id;
		}

		public void AddTransactionInfo(TransactionInfo info)
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			currentSession.Info = info.ToSerializableInfo();
			SaveData();
		}

		public Session GetSession(int sessionId)
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			// Returns null for an unknown id. The overload below uses First and throws
			// InvalidOperationException when no session matches.
			return data.Sessions.FirstOrDefault(x=> x.Id == sessionId);
		}

		public Session GetSession(string autorizationId)
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			return data.Sessions.Where(x => x.Info.AutorizationId == autorizationId).First();
		}

		public Session CurrentSession
		{
			get { return currentSession; }
		}

		public void UpdateSessionTransactionInfo(int id, TransactionInfo transactionInfo)
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			// An unknown id changes nothing and saves nothing; the two update methods below behave
			// the same way.
			int index = data.Sessions.FindIndex(x=>x.Id == id);
			if(index != -1)
			{
				data.Sessions[index].Info = transactionInfo.ToSerializableInfo();
				SaveData();
			}
		}

		public void SetSessionAdjastment(int id)
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			int index = data.Sessions.FindIndex(x => x.Id == id);
			if (index != -1)
			{
				data.Sessions[index].Calculated = true;
				SaveData();
			}
		}

		public void UpdateSessionState(int id, SessionState state)
		{
			log.DebugFormat("Входное воздействие: {0}, session id {1}, state {2}",
				MethodInfo.GetCurrentMethod(), id, state);
			int index = data.Sessions.FindIndex(x => x.Id == id);
			if (index != -1)
			{
				data.Sessions[index].SessionState = state;
				SaveData();
			}
		}

		public Session GetCurrentSession()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			return CurrentSession;
		}

		public void EndSession()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			// Only the pointer is cleared. The session stays in Sessions with its state.
			currentSession = null;
			SaveData();
		}

		private void SaveData()
		{
			storage.SaveOrUpdate(DataId, data);
			DataChanged();
		}

		public long GetOperationNumber()
		{
			try
			{
				log.DebugFormat("Входное воздействие: {0}, currentSession.Id: {1}",
					MethodInfo.GetCurrentMethod(), currentSession.Id);
				// The operation number is the session id, so session 5 is reported as operation 5.
				return currentSession.Id;
			}
			catch(Exception ex)
			{
				log.ErrorFormat("Во время выполнения {0}, произошла ошщибка {1}",
					MethodInfo.GetCurrentMethod(), ex);
				throw;
			}	
		}

		public DateTime GetLastReviseDate()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			return data.LastReviseDate;
		}

		public void SetLastReviseDate(DateTime date)
		{
			log.DebugFormat("Входное воздействие: {0}, date {1}", MethodInfo.GetCurrentMethod(), date);
			data.LastReviseDate = date;
			SaveData();
		}

		public Session GetNextRequestedSession()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			// Returns the first match in list order, which is the order of OpenSession calls, or
			// null when none matches.
			return data.Sessions.FirstOrDefault(x => x.SessionState == SessionState.Requested && x.Info.IsNotNull());
		}
	}
}
