/*
 * Represents one category of a controller event log, identified by a numeric id. Most operations
 * forward to the owning EventLogInternal with that id. The Url is the log's Url plus "/" and the
 * id formatted with the controller's system culture.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	class EventLogCategoryInternal : DRAVEVIO.Robotics.Controllers.NamedObject, IUrlBoundObject
	{
		EventLogInternal _log;
		int _id;
		string _localName;
		DRAVEVIO.Robotics.Url _url;

		public EventLogCategoryInternal(int id, string name, string localizedName, EventLogInternal log) : base(name)
		{
			this._log = log;
			this._id = id;
			this._url = log.Url + ("/" + id.ToString(this._log.ControllerInternal.SystemCulture));
			this._localName = localizedName;
		}

		public int Id
		{
			get
			{
				return _id;
			}
		}
		public EventLogInternal Log
		{
			get
			{
				return _log;
			}
		}

		public string LocalizedName
		{
			get
			{
				return _localName;
			}
		}

		public DRAVEVIO.Robotics.Url Url
		{
			get
			{
				return _url;
			}
		}

		public List<EventLogMessageInternal> GetMessageRange(int start)
		{
			// Forwards start and -1 to the log for this category.
			return _log.GetMessages(_id, start, -1);
		}

		public int GetMessageCount()
		{
			return _log.GetMessageCount(_id);
		}

		public void Clear()
		{
			// The category is cleared on the controller through a new adapter first, and then in
			// the log's own copy. If the adapter throws, the log's copy is left unchanged.
			Adapters.EventLogAdapter logAdapter = new Adapters.EventLogAdapter(_log.ControllerInternal, this._url);
			logAdapter.Clear();
			_log.Clear(_id);
		}

		public Stack<EventLogMessageInternal> UpdateMessages(LinkedList<DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLogMessage> messages)
		{
			return _log.UpdateMessages(_id, messages);
		}
	}
}
