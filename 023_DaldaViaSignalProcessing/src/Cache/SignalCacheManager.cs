/*
 * Reads cleansed signal records of thirteen entity types for a time range out of stored chunks.
 * The constructor chooses between the SQL Server and SQL Server Compact ADO.NET providers
 * depending on whether a blob storage path was given. It maps each entity name to its model GUID
 * and deserializer, and sets up a time-range cache of chunk metadata that is filled by ADO.NET
 * queries. LoadAsync narrows the cached chunks by entity, device and requested durations. A
 * CombinedChunkRequest then gathers the deserialized signals of every remaining chunk and hands
 * them, trimmed to the requested range, to the caller's callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Newtonsoft.Json.Linq;

using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
using DaldaVia.SignalStorage;

namespace DaldaVia.SignalProcessing.Cache
{
	/// <summary>
	/// Invalidate and Prefetch only forward to the chunk cache, so every other member works through
	/// LoadAsync and the static XML readers below.
	/// </summary>
	public class SignalCacheManager
	{
		// for each signal type, pair the entity name with a function that can deserialize it
		static readonly Tuple<string, Func<XDocument, SignalBase[]>>[] SignalTypeNames = {
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedWindowActiveSignal", LoadCleansedWindowActiveSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedComputerActiveSignal", LoadCleansedComputerActiveSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedAttendanceClockSignal", LoadCleansedAttendanceClockSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedFileSystemSignal", LoadCleansedFileSystemSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedIpConnectSignal", LoadCleansedIpConnectSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedWifiAvailableSignal", LoadCleansedWifiAvailableSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedEmailSentSignal", LoadCleansedEmailSentSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedPhoneCallSignal", LoadCleansedPhoneCallSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedShortMessageSignal", LoadCleansedShortMessageSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedWorkItemChangeSignal", LoadCleansedWorkItemChangeSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedChangeSetSignal", LoadCleansedChangeSetSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedUserActiveSignal", LoadCleansedUserActiveSignals),
			new Tuple<string, Func<XDocument, SignalBase[]>> ("CleansedUserNoteSignal", LoadCleansedUserNoteSignals)
		};

		/// <summary>
		/// Maps entity name to model GUID; LoadAsync uses it both to reject unknown names and to
		/// find the GUID that chunks are matched on.
		/// </summary>
		Dictionary<string, Guid> signalTypes;
		/// <summary>
		/// Keyed by entity GUID rather than name because chunks identify their type through
		/// SimpleChunk.EntityUuid.
		/// </summary>
		Dictionary<Guid, Func<XDocument, SignalBase[]>> signalTypeDeserializers;

		public SignalCacheManager(Data.DataContext dataContext, string clientConnectionString, string blobStoragePath)
		{
			signalTypes = new Dictionary<string, Guid>();
			signalTypeDeserializers = new Dictionary<Guid, Func<XDocument, SignalBase[]>>();

			// A null or empty blob path means service mode, which selects the SQL Server provider
			// and the data context's own connection string; otherwise the Compact provider and a
			// client connection string are used.
			ServiceMode = string.IsNullOrEmpty(blobStoragePath);
			DataContext = dataContext;
			ClientConnectionString = clientConnectionString;
			Factory = DbProviderFactories.GetFactory(ServiceMode ? "System.Data.SqlClient" : "System.Data.SqlServerCe.4.0");
			ContentPropertyUuid = DataContext.Model.Entities["Chunk"].Properties["Content"].ElementGuid;
			ChunkEntityUuid = DataContext.Model.Entities["Chunk"].ElementGuid;
			// In client mode the connection string is derived from the client connection string
			// and the user account id, so both must be set before this line runs.
			ConnectionString = ServiceMode ? DataContext.DbClient.ConnectionString : SqlCompactDbClient.GetConnectionStringInternal(ClientConnectionString, DataContext.DbClient.UserAccountId);

			// Fills both lookup tables in one pass so that every name in signalTypes has a
			// matching deserializer entry.
			foreach (var tup in SignalTypeNames)
			{
				Guid g = DataContext.Model.Entities[tup.Item1].ElementGuid;
				signalTypes.Add(tup.Item1, g);
				signalTypeDeserializers.Add(g, tup.Item2);
			}

			BlobEncryptionKey = DataContext.DbClient.BlobEncryptionKey;
			BlobStoragePath = blobStoragePath;
			// The default container is the lower-cased sync replica id.
			BlobContainerName = DataContext.DbClient.GetSyncConfig().ReplicaId.ToString().ToLowerInvariant();
			// For a remote context with a blob path, a storage folder holding exactly one
			// subdirectory overrides the container name with that subdirectory's name; with zero
			// or several subdirectories the replica id is kept.
			if (DataContext.DataContextType == Data.DataContextType.Remote && !string.IsNullOrEmpty(this.BlobStoragePath))
			{
				var directories = Directory.GetDirectories(this.BlobStoragePath);
				if (directories.Length == 1)
				{
					string dirName = Path.GetFileName(directories[0]);
					Logger.Write(LogLevel.Verbose, "Falling back to container '{0}'.", dirName);
					this.BlobContainerName = dirName;
				}
			}
			BlobCategoryName = ChunkEntityUuid.ToString();
			// The first lambda tests a chunk against a MultiDuration, and the second against an
			// inclusive begin/end pair. The third loads a range through GetSimpleChunks and
			// reports the chunks back together with the range that was asked for.
			ChunkCache = new TimerangeCache<SimpleChunk>(
				(c, d) => d.Intersects(c.BeginTime, c.EndTime),
				(c, begin, end) => c.BeginTime <= end && c.EndTime >= begin,
				(begin, end, completed) => {
					this.GetSimpleChunks(begin, end, (cs) =>
					{
						completed(begin, end, cs);
					});
				});
			// Starts a load for the zero-length instant at construction time and discards the
			// result.
			ChunkCache.LoadAsync(new MultiDuration(DateTime.Now, DateTime.Now), _ => { });
		}

		public Data.DataContext DataContext { get; private set; }
		public byte[] BlobEncryptionKey { get; private set; }
		public string BlobStoragePath { get; private set; }
		public string BlobContainerName { get; private set; }
		public string BlobCategoryName { get; private set; }
		public bool ServiceMode { get; private set; }
		public Guid ContentPropertyUuid { get; private set; }
		public Guid ChunkEntityUuid { get; private set; }

		/// <summary>
		/// Holds chunk metadata only; signal content is deserialized later, per request, through
		/// CombinedChunkRequest.
		/// </summary>
		TimerangeCache<SimpleChunk> ChunkCache { get; set; }
		string ClientConnectionString { get; set; }
		/// <summary>
		/// Only CreateConnection of this factory is used, in GetSimpleChunks, to open connections
		/// for the chunk query.
		/// </summary>
		DbProviderFactory Factory { get; set; }
		string ConnectionString { get; set; }

		public void Invalidate()
		{
			this.ChunkCache.Invalidate();
		}

		public void Prefetch(DateTime beginTime, DateTime endTime)
		{
			this.ChunkCache.Prefetch(beginTime, endTime);
		}

		/// <summary>
		/// Runs the query synchronously and calls completed before returning, so the callback
		/// always runs on the caller's thread. The whole result is materialized with ToArray first.
		/// </summary>
		public void GetSimpleChunks(DateTime beginTime, DateTime endTime, Action<SimpleChunk[]> completed)
		{
			//Use ADO directly
			SimpleChunk[] adoChunks = SimpleChunkLoader.GetChunksViaADONet(this.Factory.CreateConnection, this.ConnectionString, DataContext.DbClient.TenantSchema, DataContext.DbClient.RetryStrategy, beginTime, endTime, this).ToArray();
			completed(adoChunks);
		}

		/// <summary>
		/// Throws ArgumentException for a name outside SignalTypeNames before touching the cache. A
		/// null deviceUuid keeps chunks from every device.
		/// </summary>
		public void LoadAsync(MultiDuration duration, string signalTypeName, Guid? deviceUuid, Action<SignalBase[]> completed)
		{
			if (!signalTypes.ContainsKey(signalTypeName))
			{
				throw new ArgumentException(string.Format("Unknown signal type {0}.", signalTypeName));
			}

			var entityUuid = signalTypes[signalTypeName];
			var deserializer = signalTypeDeserializers[entityUuid];

			this.ChunkCache.LoadAsync(duration, chunks =>
			{
				// The filters below are deferred LINQ queries over the cached chunks and are only
				// evaluated by the ToList and ToArray calls.
				IEnumerable<SimpleChunk> chunksToLoad = chunks.Where(c => c.EntityUuid == entityUuid);
				if (deviceUuid != null)
				{
					chunksToLoad = chunksToLoad.Where(c => c.DeviceUuid == deviceUuid);
				}

				// Overlap is inclusive at both ends. For example, a chunk from 10:00 to 11:00 and
				// a request from 11:00 to 12:00 give 10:00 <= 12:00 and 11:00 >= 11:00, so the
				// chunk is kept because touching counts as overlap.
				if (duration.Durations.Count() == 1)
				{
					chunksToLoad = chunksToLoad.Where(c => c.BeginTime <= duration.Durations.Single().EndTime && c.EndTime >= duration.Durations.Single().BeginTime
					).ToList();
				}
				else
				{
					// Folds the durations into one OR-chained predicate seeded with false. For
					// durations A and B it becomes c => (false || overlapsA(c)) || overlapsB(c).
					// With no durations it stays false, so nothing is kept and the empty-array
					// branch is taken.
					Func<SimpleChunk, bool> filterPredicate = duration.Durations.Aggregate((SimpleChunk c) => false, (acc, d) => (c) => acc(c) || (c.BeginTime <= d.EndTime && c.EndTime >= d.BeginTime));

					chunksToLoad = chunksToLoad.Where(filterPredicate).ToList();
				}

				// Reuses the callback parameter to hold the filtered array.
				chunks = chunksToLoad.ToArray();
				if (chunks.Length == 0)
				{
					// No CombinedChunkRequest is created when nothing matches; that class's
					// counter relies on at least one chunk to ever reach zero.
					completed(SignalBase.EmptyArray);
				}
				else
				{
					// The request object is not stored; the callbacks registered on each chunk are
					// what keep it reachable until completion.
					new CombinedChunkRequest(chunks, deserializer, this.DataContext, (d) =>
					{
						// filter signals if data is read from cache (cache might contain more signals than requested)
						completed(d.Where(s => duration.Intersects(s.MinExtent, s.MaxExtent)).ToArray());
					});
				}
			});
		}

		/// <summary>
		/// Parses with the invariant culture. A missing element yields null from GetString, which
		/// DateTime.Parse rejects, so every DateTime property read here is required.
		/// </summary>
		static DateTime GetDateTime(XElement element, string memberName)
		{
			return DateTime.Parse(GetString(element, memberName), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Property values are stored as base64-encoded UTF-8 text. A missing element gives null,
		/// while malformed base64 throws FormatException. Trim is requested only for change-set
		/// changes.
		/// </summary>
		static string GetString(XElement element, string memberName, bool trim = false)
		{
			element = element.Element(memberName);
			if (element == null)
				return null;
			var bytes = Convert.FromBase64String(element.Value);
			if (trim)
			{
				return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length).Trim();
			}
			return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Returns null both when the element is missing and when its decoded text is not a GUID,
		/// because TryParse fails on null.
		/// </summary>
		static Guid? GetGuid(XElement element, string memberName)
		{
			Guid result;
			if (Guid.TryParse(GetString(element, memberName), out result))
				return result;
			return null;
		}

		/// <summary>
		/// Missing or unparsable text gives null. TryParse here uses the current culture, unlike
		/// GetDateTime.
		/// </summary>
		static decimal? GetDecimal(XElement element, string memberName)
		{
			decimal result;
			if (decimal.TryParse(GetString(element, memberName), out result))
				return result;
			return null;
		}
		
		/// <summary>
		/// Each Root/EntityObject element becomes one signal, with its values read from the
		/// Properties child. The constructor argument order (process id, process name, title, file
		/// name, description, product, handle) differs from the reading order.
		/// </summary>
		static SignalBase[] LoadCleansedWindowActiveSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				var applicationFileDescription = GetString(properties, "{Daldavia}APP_FileDescription");
				var applicationFileName = GetString(properties, "{Daldavia}APP_FileName");
				var applicationProcessId = GetString(properties, "{Daldavia}APP_ProcessId");
				var applicationProcessName = GetString(properties, "{Daldavia}APP_ProcessName");
				var applicationProductName = GetString(properties, "{Daldavia}APP_ProductName");
				var applicationWindowHandle = GetString(properties, "{Daldavia}APP_WindowHandle");
				var applicationTitle = GetString(properties, "{Daldavia}APP_WindowTitle");
				result.Add(new WindowActiveSignal(beginTime,
					endTime,
					applicationProcessId,
					applicationProcessName,
					applicationTitle,
					applicationFileName,
					applicationFileDescription,
					applicationProductName,
					applicationWindowHandle));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Keeps only the begin and end times, producing a plain DurationSignal.
		/// </summary>
		static SignalBase[] LoadCleansedComputerActiveSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				result.Add(new DurationSignal(beginTime, endTime));
			}
			return result.ToArray();
		}

		/// <summary>
		/// A point event: one event time plus card, direction, cause and terminal text, any of
		/// which may be null.
		/// </summary>
		static SignalBase[] LoadCleansedAttendanceClockSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var cardId = GetString(properties, "{Daldavia}APP_CardId");
				var direction = GetString(properties, "{Daldavia}APP_Direction");
				var cause = GetString(properties, "{Daldavia}APP_Cause");
				var terminal = GetString(properties, "{Daldavia}APP_Terminal");
				result.Add(new AttendanceClockSignal(eventTime,
					cardId,
					direction,
					cause,
					terminal));
			}
			return result.ToArray();
		}

		/// <summary>
		/// One event time and the full path per record.
		/// </summary>
		static SignalBase[] LoadCleansedFileSystemSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var path = GetString(properties, "{Daldavia}APP_FullPath");
				result.Add(new FileSystemSignal(eventTime, path));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Only the network id is parsed further, as an optional GUID; all other values stay as raw
		/// decoded strings.
		/// </summary>
		static SignalBase[] LoadCleansedIpConnectSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				var dhcpServerName = GetString(properties, "{Daldavia}APP_DHCPServerName");
				var dnsSuffix = GetString(properties, "{Daldavia}APP_DNSSuffix");
				var gatewayName = GetString(properties, "{Daldavia}APP_GatewayName");
				var hostName = GetString(properties, "{Daldavia}APP_HostName");
				var interfaceName = GetString(properties, "{Daldavia}APP_InterfaceName");
				var networkId = GetGuid(properties, "{Daldavia}APP_NetworkId");
				var networkName = GetString(properties, "{Daldavia}APP_NetworkName");
				result.Add(new IpConnectSignal(beginTime,
					endTime,
					interfaceName,
					hostName,
					dnsSuffix,
					gatewayName,
					dhcpServerName,
					networkName,
					networkId));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Note that the constructor takes essid before bssid, reversed from the order in which
		/// they are read.
		/// </summary>
		static SignalBase[] LoadCleansedWifiAvailableSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				var bssid = GetString(properties, "{Daldavia}APP_Bssid");
				var essid = GetString(properties, "{Daldavia}APP_Essid");
				var security = GetString(properties, "{Daldavia}APP_Security");
				var type = GetString(properties, "{Daldavia}APP_Type");
				result.Add(new WifiAvailableSignal(beginTime,
					endTime,
					essid,
					bssid,
					type,
					security));
			}
			return result.ToArray();
		}

		/// <summary>
		/// One event time per record with entry id, recipient and subject as optional strings.
		/// </summary>
		static SignalBase[] LoadCleansedEmailSentSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var entryId = GetString(properties, "{Daldavia}APP_EntryID");
				var recipient = GetString(properties, "{Daldavia}APP_Recipient");
				var subject = GetString(properties, "{Daldavia}APP_Subject");
				result.Add(new EmailSentSignal(eventTime,
					entryId,
					recipient,
					subject));
			}
			return result.ToArray();
		}

		/// <summary>
		/// A duration signal with direction, number, number type and remote party as optional
		/// strings.
		/// </summary>
		static SignalBase[] LoadCleansedPhoneCallSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				var direction = GetString(properties, "{Daldavia}APP_Direction");
				var phoneNumber = GetString(properties, "{Daldavia}APP_PhoneNumber");
				var numberType = GetString(properties, "{Daldavia}APP_NumberType");
				var remoteParty = GetString(properties, "{Daldavia}APP_RemoteParty");
				result.Add(new PhoneCallSignal(beginTime,
					endTime,
					direction,
					phoneNumber,
					numberType,
					remoteParty));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Like a phone call, but a point event that also carries a subject.
		/// </summary>
		static SignalBase[] LoadCleansedShortMessageSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var direction = GetString(properties, "{Daldavia}APP_Direction");
				var phoneNumber = GetString(properties, "{Daldavia}APP_PhoneNumber");
				var numberType = GetString(properties, "{Daldavia}APP_NumberType");
				var remoteParty = GetString(properties, "{Daldavia}APP_RemoteParty");
				var subject = GetString(properties, "{Daldavia}APP_Subject");
				result.Add(new ShortMessageSignal(eventTime,
					direction,
					phoneNumber,
					numberType,
					remoteParty,
					subject));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Id and revision are read as decimals and unwrapped with Value, so a missing or
		/// unparsable value throws InvalidOperationException. The created date is required as well,
		/// through GetDateTime.
		/// </summary>
		static SignalBase[] LoadCleansedWorkItemChangeSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var id = GetDecimal(properties, "{Daldavia}APP_Id");
				var revision = GetDecimal(properties, "{Daldavia}APP_Revision");
				var createdDate = GetDateTime(properties, "{Daldavia}APP_CreatedDate");
				var areaPath = GetString(properties, "{Daldavia}APP_AreaPath");
				var assignedTo = GetString(properties, "{Daldavia}APP_AssignedTo");
				var changes = GetString(properties, "{Daldavia}APP_Changes");
				var createdBy = GetString(properties, "{Daldavia}APP_CreatedBy");
				var description = GetString(properties, "{Daldavia}APP_Description");
				var history = GetString(properties, "{Daldavia}APP_History");
				var iterationPath = GetString(properties, "{Daldavia}APP_IterationPath");
				var nodeName = GetString(properties, "{Daldavia}APP_NodeName");
				var project = GetString(properties, "{Daldavia}APP_Project");
				var reason = GetString(properties, "{Daldavia}APP_Reason");
				var title = GetString(properties, "{Daldavia}APP_Title");
				var type = GetString(properties, "{Daldavia}APP_Type");
				var uri = GetString(properties, "{Daldavia}APP_Uri");
				var workItemState = GetString(properties, "{Daldavia}APP_WorkItemState");
				result.Add(new WorkItemChangeSignal(eventTime,
					id.Value,
					revision.Value,
					createdDate,
					areaPath,
					assignedTo,
					changes,
					createdBy,
					description,
					history,
					iterationPath,
					nodeName,
					project,
					reason,
					title,
					type,
					uri,
					workItemState));
			}
			return result.ToArray();
		}

		/// <summary>
		/// The id is required and unwrapped with Value; only the changes text is trimmed of
		/// surrounding whitespace.
		/// </summary>
		static SignalBase[] LoadCleansedChangeSetSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var id = GetDecimal(properties, "{Daldavia}APP_Id");
				var comment = GetString(properties, "{Daldavia}APP_ChangeSetComment");
				var notes = GetString(properties, "{Daldavia}APP_Notes");
				var committer = GetString(properties, "{Daldavia}APP_Committer");
				var owner = GetString(properties, "{Daldavia}APP_Owner");
				var changes = GetString(properties, "{Daldavia}APP_Changes", trim: true);
				var workItems = GetString(properties, "{Daldavia}APP_WorkItems");
				var artifactUri = GetString(properties, "{Daldavia}APP_ArtifactUri");
				result.Add(new ChangeSetSignal(eventTime,
					id.Value,
					comment,
					notes,
					committer,
					owner,
					changes,
					workItems,
					artifactUri));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Same shape as the computer-active reader; the two differ only in the entity they are
		/// registered for.
		/// </summary>
		static SignalBase[] LoadCleansedUserActiveSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var beginTime = GetDateTime(properties, "{Daldavia}APP_BeginTime");
				var endTime = GetDateTime(properties, "{Daldavia}APP_EndTime");
				result.Add(new DurationSignal(beginTime, endTime));
			}
			return result.ToArray();
		}

		/// <summary>
		/// One event time and the note text per record.
		/// </summary>
		static SignalBase[] LoadCleansedUserNoteSignals(XDocument document)
		{
			var result = new List<SignalBase>();
			foreach (var entityObject in document.Element("Root").Elements("{Daldavia}EntityObject"))
			{
				var properties = entityObject.Element("{Daldavia}Properties");
				var eventTime = GetDateTime(properties, "{Daldavia}APP_EventTime");
				var message = GetString(properties, "{Daldavia}APP_Note");
				result.Add(new UserNoteSignal(eventTime, message));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Joins the asynchronous per-chunk results into one array and calls the completion
		/// callback once the last chunk has reported.
		/// </summary>
		class CombinedChunkRequest
		{
			List<SignalBase[]> completedChunks;
			int outstandingChunks;
			Action<SignalBase[]> completed;

			public CombinedChunkRequest(SimpleChunk[] chunks, Func<XDocument, SignalBase[]> deserializer, Data.DataContext dataContext, Action<SignalBase[]> completed)
			{
				// The counter starts at the chunk count and reaches zero only after one
				// ChunkAvailable call per chunk.
				this.outstandingChunks = chunks.Length;
				this.completedChunks = new List<SignalBase[]>(chunks.Length);
				this.completed = completed;

				foreach (var chunk in chunks)
				{
					// Each chunk is given ChunkAvailable and the deserializer, so it reports its
					// signals already deserialized.
					chunk.NotifyWhenAvailable(ChunkAvailable, deserializer);
				}
			}

			void ChunkAvailable(SignalBase[] signals)
			{
				// Chunks arrive from parallel blob reads, so adding to the list is locked.
				lock (this.completedChunks)
				{
					this.completedChunks.Add(signals);
				}

				// Interlocked.Decrement lets exactly one caller observe zero, so completed runs
				// once even when the last chunks finish at the same time.
				if (System.Threading.Interlocked.Decrement(ref this.outstandingChunks) == 0)
				{
					// Signals are concatenated in arrival order, not in chunk order. The list is
					// read without the lock because every Add happened before its decrement.
					this.completed(this.completedChunks.SelectMany(x => x).ToArray());
				}
			}
		}
	}
}
