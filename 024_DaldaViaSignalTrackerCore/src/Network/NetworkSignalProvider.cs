/*
 * Builds cleansed IP connection intervals for each network interface from raw connect and
 * disconnect signals, bounded by lineage periods. FetchSignals loads the lineage with the latest
 * BeginTime and all raw connect and disconnect signals. It groups the signals by interface name,
 * sorts each group by event time and passes each group to MatchStartEndForInterface. That method
 * merges the signals with the begin and end times of their lineages into one timeline. Walking the
 * timeline, it opens a cleansed signal on a connect, closes it on the next disconnect or lineage
 * end, and deletes the raw signals it consumes. Afterwards FetchSignals deletes every disconnect
 * signal still selectable, and CleanTimeStamps is offered as the post-processing element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.SignalTracker;
using DaldaVia.SignalCleansing;
using DaldaVia.SignalCleansing.SignalPipeline;
using System.ComponentModel.Composition;

namespace DaldaVia.SignalTracker.Core.Network
{
    /// <summary>
    /// Exported under the SignalProvider contract for MEF composition.
    /// </summary>
    [Export(typeof(SignalProvider))]
    public class NetworkSignalProvider : SignalProvider
    {
        public override bool IsInstalled(DataContext dc)
        {
            // The provider counts as installed exactly when NetworkSignalTracker is installed in
            // this data context.
            return SignalTrackerManager.SignalTrackerIsInstalled(typeof(NetworkSignalTracker), dc);
        }

        /// <summary>
        /// Returns the closed cleansed intervals of all interfaces, and deletes consumed raw
        /// signals from dc as a side effect.
        /// </summary>
        public override IEnumerable<EntityObject> FetchSignals(DataContext dc, int maxSignals)
        {
            var cleansedSignals = new List<EntityObject>();

            // Newest lineage by BeginTime; MatchStartEndForInterface compares each connect's
            // lineage against it to set Finalized.
            var currentLineage = dc.SelectSingle("From S In SignalLineage Order By S.BeginTime Desc Select S");
            var connectSignals = dc.Select("From S In IpConnectSignal.Include(\"Lineage\") Select S");
            var disconnectSignals = dc.Select("From S In IpDisconnectSignal.Include(\"Lineage\") Select S");

            // Signals sharing an InterfaceName are appended to one list, so each interface is
            // matched independently.
            Dictionary<string, List<EntityObject>> connectSignalsByInterface = new Dictionary<string, List<EntityObject>>();
            Dictionary<string, List<EntityObject>> disconnectSignalsByInterface = new Dictionary<string, List<EntityObject>>();

            connectSignals.ToList().ForEach(s =>
            {
                string interfaceName = s.GetMember("InterfaceName") as string;
                if (connectSignalsByInterface.ContainsKey(interfaceName))
                    connectSignalsByInterface[interfaceName].Add(s);
                else
                {
                    List<EntityObject> newlist = new List<EntityObject>();
                    newlist.Add(s);
                    connectSignalsByInterface.Add(interfaceName, newlist);
                }
            });
            disconnectSignals.ToList().ForEach(s =>
            {
                string interfaceName = s.GetMember("InterfaceName") as string;
                if (disconnectSignalsByInterface.ContainsKey(interfaceName))
                    disconnectSignalsByInterface[interfaceName].Add(s);
                else
                {
                    List<EntityObject> newlist = new List<EntityObject>();
                    newlist.Add(s);
                    disconnectSignalsByInterface.Add(interfaceName, newlist);
                }
            });

            // Only interfaces with at least one connect are matched; disconnects of other
            // interfaces are removed by the blanket deletion below.
            foreach (var interfaceName in connectSignalsByInterface.Keys)
            {
                var sortedConnectSignals = connectSignalsByInterface[interfaceName].OrderBy(s => (DateTime)s.GetMember("EventTime"));

                if (disconnectSignalsByInterface.ContainsKey(interfaceName))
                {
                    var sortedDisconnectSignals = disconnectSignalsByInterface[interfaceName].OrderBy(s => (DateTime)s.GetMember("EventTime"));
                    cleansedSignals.AddRange(MatchStartEndForInterface(dc, sortedConnectSignals, sortedDisconnectSignals, currentLineage));
                }
                else
                {
                    // With no disconnects, an interval here can only be closed by its lineage's
                    // end event.
                    cleansedSignals.AddRange(MatchStartEndForInterface(dc, sortedConnectSignals, new List<EntityObject>(), currentLineage));
                }
            }

            //Delete remaining disconnect signals
            dc.Select("From S In IpDisconnectSignal.Include(\"Lineage\") Select S").ToList().ForEach(s => dc.DeleteObject(s));
            
            // A connect still open when its timeline runs out yields no cleansed signal and is not
            // added here.
            return cleansedSignals;
        }

        public override PipelineElement GetPostProcessingElement()
        {
            // A new CleanTimeStamps element is created on each call.
            return new CleanTimeStamps();
        }

        /// <summary>
        /// One point on the merged timeline: Up marks a connect or lineage begin, Lineage marks a
        /// lineage bound rather than a raw signal, and SourceSignal holds the signal or lineage.
        /// </summary>
        private struct NetworkEvent
        {
            public bool Up { get; set; }
            public bool Lineage { get; set; }
            public DateTime EventTime { get; set; }
            public EntityObject SourceSignal { get; set; }
        }

        private static IEnumerable<EntityObject> MatchStartEndForInterface(DataContext dc, IEnumerable<EntityObject> connectSignals
            , IEnumerable<EntityObject> disconnectSignals, EntityObject currentLineage)
        {
            var networkEvents = new List<NetworkEvent>();
            // The set keeps a lineage shared by several signals from adding duplicate begin and
            // end events.
            HashSet<EntityObject> lineages = new HashSet<EntityObject>();

            connectSignals.ToList().ForEach(cs => {
                networkEvents.Add(new NetworkEvent() { Up = true, Lineage = false, EventTime = (DateTime)cs.GetMember("EventTime"), SourceSignal = cs });
                lineages.Add(cs.GetMember("Lineage") as EntityObject);
            });
            disconnectSignals.ToList().ForEach(ds => {
                networkEvents.Add(new NetworkEvent() { Up = false, Lineage = false, EventTime = (DateTime)ds.GetMember("EventTime"), SourceSignal = ds });
                lineages.Add(ds.GetMember("Lineage") as EntityObject);
            });
            // Each lineage contributes an up event at BeginTime and a down event at EndTime.
            lineages.ToList().ForEach(l =>
            {
                networkEvents.Add(new NetworkEvent() { Up = true, Lineage = true, EventTime = (DateTime)l.GetMember("BeginTime"), SourceSignal = l });
                networkEvents.Add(new NetworkEvent() { Up = false, Lineage = true, EventTime = (DateTime)l.GetMember("EndTime"), SourceSignal = l });
            });
            
            List<EntityObject> cleansedSignals = new List<EntityObject>();
            EntityObject activeCleansedSignal = null;
            EntityObject activeRawSignal = null;
            bool linageActive = false;
            // Ties on time are ordered raw disconnect, lineage end, lineage begin, raw connect.
            // For example, if at 10:00 a disconnect, a lineage end, a new lineage begin and a
            // connect coincide, the old interval closes first and the connect opens a new one
            // inside the new lineage.
            foreach (var netevent in networkEvents.OrderBy(n => n.EventTime).ThenBy(n => n.Lineage ? (n.Up ? 2 : 1) : (n.Up ? 3 : 0)))
            {
                if (netevent.Up)
                {
                    if (netevent.Lineage)
                    {
                        linageActive = true;
                    }
                    else
                    {
                        // A connect opens an interval only when none is open and a lineage is
                        // active. Repeated connects, or connects outside any lineage, are deleted
                        // below.
                        if ((activeCleansedSignal == null) && (linageActive))
                        {
                            activeCleansedSignal = dc.Model.Entities["CleansedIpConnectSignal"].CreateEntityObject<EntityObject>();

                            // Finalized starts true when the connect belongs to a lineage other
                            // than currentLineage, and false when it belongs to the newest
                            // lineage.
                            bool finalized = !netevent.SourceSignal.RelationIdentifiers["Lineage"].Equals(currentLineage.ObjectUuid);

                            var connectSignalsLineage = netevent.SourceSignal.GetMember("Lineage") as EntityObject;

                            activeCleansedSignal.SetMember("Lineage", connectSignalsLineage);
                            activeCleansedSignal.SetMember("BeginTime", netevent.SourceSignal.GetMember("EventTime"));
                            // Descriptive network fields are copied unchanged from the raw
                            // connect.
                            foreach (string x in new[] { "InterfaceName", "HostName", "DNSSuffix", "GatewayName", "DHCPServerName", "NetworkName", "NetworkId" })
                                    activeCleansedSignal.SetMember(x, netevent.SourceSignal.GetMember(x));
                            activeCleansedSignal.SetMember("Finalized", finalized);
                            // The raw connect is remembered so it can be deleted when the interval
                            // closes.
                            activeRawSignal = netevent.SourceSignal;
                        }
                        else
                        {
                            dc.DeleteObject(netevent.SourceSignal);
                        }
                    }
                }
                else //Link down event
                {
                    if (netevent.Lineage)
                    {
                        // Until the next lineage begins, incoming connects fall to the delete
                        // branch.
                        linageActive = false;
                    }

                    if (activeCleansedSignal != null)
                    {
                        // EndTime is the time of whichever event closes the interval: a raw
                        // disconnect or a lineage end.
                        activeCleansedSignal.SetMember("EndTime", netevent.EventTime);
                        if (netevent.Lineage) //Lineage ended
                        {
                            // Only a finalized interval drops its raw connect at lineage end.
                            // Otherwise the raw connect stays in the context, where the connect
                            // query in FetchSignals would select it again.
                            if ((bool)activeCleansedSignal.GetMember("Finalized"))
                            {
                                dc.DeleteObject(activeRawSignal);
                            }
                        }
                        else
                        {
                            // A real disconnect closes the interval for good, so it is marked
                            // finalized and both raw signals are removed.
                            activeCleansedSignal.SetMember("Finalized", true);
                            dc.DeleteObject(netevent.SourceSignal);
                            dc.DeleteObject(activeRawSignal); ;
                        }
                        cleansedSignals.Add(activeCleansedSignal);
                        activeCleansedSignal = null;
                    }
                    else
                    {
                        // A disconnect with no open interval is simply deleted, while a lineage
                        // end with nothing open changes only linageActive.
                        if (!netevent.Lineage)
                            dc.DeleteObject(netevent.SourceSignal);
                    }
                }
            }
            
            return cleansedSignals;
        }
    }
}
