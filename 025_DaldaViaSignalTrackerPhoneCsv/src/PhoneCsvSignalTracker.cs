/*
 * Imports call and text-message histories from export files placed in a configured directory,
 * turning each entry newer than a stored FetchedUntil mark into a signal entity. Each pulse looks
 * for four kinds of file: log-*.csv, callhistory.tsv, calls-*.xml, and the remaining .csv/.txt
 * files, which are probed against several known column layouts. Every parser skips entries at or
 * before FetchedUntil and raises a ref lastEventTime to the newest entry it keeps. A batch's
 * signals and its advanced mark are saved in one transaction, and the files are then renamed with
 * an .imported suffix or deleted. OnStart must load or create the state entity before any pulse
 * reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CsvHelper;
using DaldaVia.Common;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker.PhoneCsv
{
    /// <summary>
    /// Signal tracker that tracks calls and sms on the phone.
    /// </summary>
    [Export(typeof(ISignalTracker))]
    [SignalTracker("65D1C314-28D1-4F61-85EE-7376980EBD69")]
    public class PhoneCsvSignalTracker : TimedSignalTracker<PhoneCsvSignalTrackerConfig>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PhoneCsvSignalTracker()
        {
            // TryParseWindowsLogexport rejects longer calls. For example, a length field of 90000
            // seconds (25 hours) exceeds this one-day limit, so that row is only logged.
            MaxDuration = TimeSpan.FromDays(1);
        }

        /// <summary>
        /// We want to pulse at startup.
        /// </summary>
        protected override bool PulseOnStartup
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Gets or sets the current fetch state.
        /// </summary>
        private EntityObject FetchState { get; set; }

        /// <summary>
        /// Gets or sets the maximum duraction of a call.
        /// </summary>
        private TimeSpan MaxDuration { get; set; }

        /// <summary>
        /// Received "table" types.
        /// </summary>
        private enum CSVFormat { Unknown, SomeApple, iExplorer, iExplorer2, iMazing2, iMazing2_6 }

        /// <summary>
        /// Tries to parse a callhistory.tsv log export from windows.
        /// </summary>
        internal List<EntityObject> TryParseWindowsLogexport(Func<StreamReader> dataCreator, DateTime fetchedUntil, bool isLocalTime, ref DateTime? lastEventTime)
        {
            // Reads a headerless tab-separated export by column position: 0 is the direction code,
            // 1 the phone number, 2 the remote party, 3 the number type, 4 the start time and 5
            // the length in seconds. Only new calls are returned, and the caller merges them with
            // the results from other files before saving.
            var results = new List<EntityObject>();
            
            // dataCreator is called once and the stream is disposed with the CSV reader. The false
            // argument means there is no header row, so the first line is already data.
            using (var reader = dataCreator())
            using (var csv = new LumenWorks.Framework.IO.Csv.CsvReader(reader, false, '\t'))
            {
                while (csv.ReadNextRecord())
                {
                    // The format separates minutes from seconds with a dot, so "2015.03.07
                    // 9:05.30" means 9:05:30. Any other shape throws, and the caller then abandons
                    // the whole batch.
                    var time = DateTime.ParseExact(csv[4], "yyyy.MM.dd H:mm.ss", CultureInfo.InvariantCulture);
                    // The parsed value has unspecified kind. Unless local time is configured,
                    // ToLocalTime treats it as UTC and shifts it to the machine's zone before it
                    // is compared with fetchedUntil.
                    if (!isLocalTime)
                    {
                        time = time.ToLocalTime();
                    }

                    // The test is strictly greater, so an entry stamped exactly at fetchedUntil
                    // counts as already imported.
                    if (time > fetchedUntil)
                    {
                        var signal = CreateSignal("PhoneCallSignal");
                        // int.Parse throws on an empty or non-numeric length, which fails the
                        // file.
                        var length = TimeSpan.FromSeconds(int.Parse(csv[5]));
                        if (length > MaxDuration)
                        {
                            Logger.Write(LogLevel.Warning, "Skipped import of phone call because of an invalid length. ({0}, {1}, {2}, {3})", time, length, csv[1], csv[2]);
                            continue;
                        }

                        var endTime = time.Add(length);

                        // lastEventTime is shared by ref across all files in the batch, so it ends
                        // as the newest kept entry of any file. Over-long calls leave the loop
                        // before this point and never raise it.
                        if (lastEventTime == null || time > lastEventTime)
                        {
                            lastEventTime = time;
                        }

                        if (!isLocalTime)
                        {
                            endTime = endTime.ToLocalTime();
                        }

                        var direction = string.Empty;
                        switch (csv[0])
                        {
                            case "O":
                                direction = "Outgoing";
                                break;

                            case "I":
                                direction = "Incoming";
                                break;

                            case "M":
                                direction = "Missed call";
                                break;
                        }

                        signal.SetMember("BeginTime", time);
                        signal.SetMember("EndTime", endTime);
                        signal.SetMember("Direction", direction);
                        signal.SetMember("PhoneNumber", csv[1]);
                        signal.SetMember("RemoteParty", csv[2]);
                        signal.SetMember("NumberType", csv[3]); // e.g. car

                        results.Add(signal);
                    }
                    else
                    {
                        // Files that are still present keep yielding already imported rows on
                        // every pulse, so these are logged only at debug level.
                        Logger.Write(
                            LogLevel.Debug,
                            "Skipping call log entry at '{0}' because of previously fetched data.",
                            time);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Tries to parse a sms.log/log.csv log export from Nokia/Windows Phone.
        /// </summary>
        internal void TryParseSymbianLogExport(string fileName, ref DateTime? lastEventTime, DateTime fetchedUntil, List<EntityObject> signals)
        {
            // Unlike the Extractor-based parsers, this one takes a file name and appends to the
            // caller's list. That lets TryParseSymbianLogexport see per file whether anything was
            // added. A missing file only logs a warning and adds nothing.
            if (!File.Exists(fileName))
            {
                Logger.Write(LogLevel.Warning, "File {0} does not exist (anymore).", fileName);
                return;
            }

            // The true argument makes the first line the header. That header is checked against
            // ExpectedSymbianCsvHeader before any row is read.
            using (var reader = new LumenWorks.Framework.IO.Csv.CsvReader(new StreamReader(fileName), true, ','))
            {
                var fieldHeaders = reader.GetFieldHeaders();
                // Each expected name must sit at the same position with exact, case-sensitive
                // text, and columns beyond the 18 expected ones are allowed. A missing or
                // mismatched column logs a warning, and the file contributes nothing.
                for (var i = 0; i < ExpectedSymbianCsvHeader.Length; i++)
                {
                    if (i >= fieldHeaders.Length)
                    {
                        Logger.Write(LogLevel.Warning, "File {0} is missing header field {1}.", fileName, ExpectedSymbianCsvHeader[i]);
                        return;
                    }

                    if (!ExpectedSymbianCsvHeader[i].Equals(fieldHeaders[i]))
                    {
                        Logger.Write(LogLevel.Warning, "File {0} contains invalid header field {1} (expected: {2}).", fileName, fieldHeaders[i], ExpectedSymbianCsvHeader[i]);
                        return;
                    }
                }

                while (reader.ReadNextRecord())
                {
                    // Date and Time are joined with a space and parsed with the invariant
                    // culture's general rules, not a fixed format.
                    var time = DateTime.Parse(reader[0] + " " + reader[1], CultureInfo.InvariantCulture);
                    // The configuration is read directly here instead of through an isLocalTime
                    // parameter.
                    if (!Configuration.IsLocalTime)
                    {
                        time = time.ToLocalTime();
                    }

                    if (time > fetchedUntil)
                    {
                        if (lastEventTime == null || time > lastEventTime)
                        {
                            lastEventTime = time;
                        }

                        // Indexes follow ExpectedSymbianCsvHeader: 2 Type, 3 RemoteParty, 4
                        // Direction, 6 Duration, 8 Subject and 9 Number. Rows whose Type is
                        // neither of the two literals produce no signal.
                        if (reader[2].Equals("Voice call"))
                        {
                            // voice call
                            var call = CreateSignal("PhoneCallSignal");
                            // Duration is whole seconds, so 125 gives an end time two minutes five
                            // seconds after the start.
                            var endtime = time.Add(new TimeSpan(0, 0, int.Parse(reader[6])));
                            if (!Configuration.IsLocalTime)
                            {
                                endtime = endtime.ToLocalTime();
                            }

                            call.SetMember("BeginTime", time);
                            call.SetMember("EndTime", endtime);
                            // Direction is copied as written in the file. The other parsers
                            // instead map it to Incoming, Outgoing or Missed call.
                            call.SetMember("Direction", reader[4]);
                            call.SetMember("PhoneNumber", reader[9]);
                            call.SetMember("RemoteParty", reader[3]);
                            signals.Add(call);
                        }
                        else if (reader[2].Equals("Short message"))
                        {
                            // sms
                            var sms = CreateSignal("ShortMessageSignal");
                            // A message gets a single EventTime instead of a begin/end pair, and
                            // its Subject comes from column 8.
                            sms.SetMember("EventTime", time);
                            sms.SetMember("Direction", reader[4]);
                            sms.SetMember("PhoneNumber", reader[9]);
                            sms.SetMember("RemoteParty", reader[3]);
                            sms.SetMember("Subject", reader[8]);
                            signals.Add(sms);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to parse a calls-&lt;device&gt;-&lt;timestamp&gt;.xml export from android.
        /// </summary>
        internal List<EntityObject> TryParseAndroidCallLog(Func<StreamReader> dataCreator, DateTime fetchedUntil, bool isLocalTime, ref DateTime? lastEventTime)
        {
            // Loads the whole XML document and reads the date, duration, number, contact_name and
            // type attributes of each call element under the root. A missing attribute makes
            // .Value throw, which fails the file.
            using (var reader = dataCreator())
            {
                var results = new List<EntityObject>();
                var callsDoc = XDocument.Load(reader);

                foreach (var call in callsDoc.Root.Elements("call"))
                {
                    // date is milliseconds since 1970-01-01, so 86400000 gives 1970-01-02 00:00.
                    // Unless local time is configured, ToLocalTime then treats that value as UTC.
                    var time = epoch.AddMilliseconds(Convert.ToInt64(call.Attribute("date").Value));
                    if (!isLocalTime)
                    {
                        time = time.ToLocalTime();
                    }

                    if (time > fetchedUntil)
                    {
                        if (lastEventTime == null || time > lastEventTime)
                        {
                            lastEventTime = time;
                        }

                        // Members are assigned through dynamic binding at run time, so a
                        // misspelled member name fails only when the line executes.
                        dynamic entity = this.CreateSignal("PhoneCallSignal");
                        entity.BeginTime = time;
                        // duration is in seconds and is added to the already converted start time.
                        entity.EndTime = time.AddSeconds(Convert.ToInt64(call.Attribute("duration").Value));

                        var number = call.Attribute("number").Value;
                        var name = call.Attribute("contact_name").Value;

                        var calltype = Convert.ToInt32(call.Attribute("type").Value);
                        // Codes 1, 2 and 3 map to the direction names the other parsers use. Any
                        // other code is logged and the call is skipped via continue.
                        switch (calltype)
                        {
                            case 1:
                                entity.Direction = "Incoming";
                                break;

                            case 2:
                                entity.Direction = "Outgoing";
                                break;

                            case 3:
                                entity.Direction = "Missed call";
                                break;

                            default:
                                Logger.Write(LogLevel.Warning, "Skipping call with unknown call type {0} at {1} with {2} ({3}).", calltype, time, number, name);
                                continue;
                        }

                        entity.PhoneNumber = number;
                        entity.RemoteParty = name;
                        results.Add(entity);
                    }
                    else
                    {
                        Logger.Write(
                            LogLevel.Debug, 
                            "Skipping call log entry at '{0}' because of previously fetched data.", 
                            time);
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Tries to parse a call history csv export from iphone/itunes/imazing.
        /// </summary>
        /// <remarks>
        /// Also accepts a modified format that contains a third location and service column from imazing 2.6.5 or greater
        /// and doesn't support the Service filtering functionality upon import.
        /// </remarks>
        internal List<EntityObject> TryParseProbedCSV(Func<StreamReader> dataCreator, DateTime fetchedUntil, bool isLocalTime, ref DateTime? lastEventTime)
        {
            // Reads the file twice through dataCreator. A probe pass looks only at the first row
            // to pick a CSVFormat, then a parse pass maps columns for that format. An unrecognized
            // first row throws NotSupportedException, which fails the whole batch in
            // TryParseLogexport.
            var result = CSVFormat.Unknown;
            var config = new CsvHelper.Configuration.Configuration();

            using (var readerProbe = dataCreator())
            using (var csvProbe = new CsvReader(readerProbe, config))
            {
                // cleverly skip headers - just read the first line
                csvProbe.Read();
                // Read must come first so ReadHeader has a row to store as HeaderRecord. In the
                // iMazing2 layout that row is actually the first call, so the checks below test
                // its data shape.
                csvProbe.ReadHeader();

                // iMazing2 has no header row. It is recognized when the first cell is a direction
                // word, the second has 14 characters (the length of a "dd/MM/yy HH:mm" date such
                // as "07/03/15 09:05") and the third has 8 characters.
                if (csvProbe.Context.HeaderRecord.Length >= 5 &&
                    (csvProbe.Context.HeaderRecord[0] == "Incoming" || csvProbe.Context.HeaderRecord[0] == "Outgoing" ||
                     csvProbe.Context.HeaderRecord[0] == "Missed" || csvProbe.Context.HeaderRecord[0] == "Canceled") &&
                    csvProbe.Context.HeaderRecord[1].Length == 14 &&
                    csvProbe.Context.HeaderRecord[2].Length == 8)
                {
                    result = CSVFormat.iMazing2;
                }
                else if (csvProbe.Context.HeaderRecord.Length == 4 && 
                    csvProbe.Context.HeaderRecord[0] == "Number" &&
                    csvProbe.Context.HeaderRecord[1] == "Date" &&
                    csvProbe.Context.HeaderRecord[2] == "Duration" &&
                    csvProbe.Context.HeaderRecord[3] == "Call Type")
                {
                    result = CSVFormat.SomeApple;
                }
                else if (csvProbe.Context.HeaderRecord.Length == 5 && 
                    csvProbe.Context.HeaderRecord[0] == "Contact" &&
                    csvProbe.Context.HeaderRecord[1] == "Number" &&
                    csvProbe.Context.HeaderRecord[2] == "When" &&
                    csvProbe.Context.HeaderRecord[3] == "Duration" &&
                    csvProbe.Context.HeaderRecord[4] == "Type")
                {
                    result = CSVFormat.iExplorer;
                }
                else if (csvProbe.Context.HeaderRecord.Length >= 5 &&
                    csvProbe.Context.HeaderRecord[0] == "Contact" &&
                    csvProbe.Context.HeaderRecord[1] == "Number" &&
                    csvProbe.Context.HeaderRecord[2] == "Date" &&
                    csvProbe.Context.HeaderRecord[3] == "Duration" &&
                    csvProbe.Context.HeaderRecord[4] == "Call Type")
                {
                    // The iExplorer check needs exactly five columns including When, while
                    // iExplorer2 accepts extra columns after its five checked names.
                    result = CSVFormat.iExplorer2;
                }
                else if (
                    // iMazing (2.6.4 or 2.6.5) Call History or iMazing (2.6.5) All Call History
                    (csvProbe.Context.HeaderRecord.Length == 6 &&
                        csvProbe.Context.HeaderRecord[0] == "Call type" &&
                        csvProbe.Context.HeaderRecord[1] == "Date" &&
                        csvProbe.Context.HeaderRecord[2] == "Duration" &&
                        csvProbe.Context.HeaderRecord[3] == "Number" &&
                        csvProbe.Context.HeaderRecord[4] == "Contact" &&
                        csvProbe.Context.HeaderRecord[5] == "FaceTime")
                    ||
                    // iMazing 2.6.5 All Call History with Location/Service columns and without FaceTime column
                    (csvProbe.Context.HeaderRecord.Length == 7 &&
                        csvProbe.Context.HeaderRecord[0] == "Call type" &&
                        csvProbe.Context.HeaderRecord[1] == "Date" &&
                        csvProbe.Context.HeaderRecord[2] == "Duration" &&
                        csvProbe.Context.HeaderRecord[3] == "Number" &&
                        csvProbe.Context.HeaderRecord[4] == "Contact" &&
                        csvProbe.Context.HeaderRecord[5] == "Location" &&
                        csvProbe.Context.HeaderRecord[6] == "Service"))
                {
                    // The six-column layout and the seven-column Location/Service layout share the
                    // meaning of their first five columns. Both are therefore parsed the same way,
                    // and the extra columns are ignored.
                    result = CSVFormat.iMazing2_6;
                }

                if (result == CSVFormat.Unknown)
                {
                    // The message lists the first row's cells so the unrecognized layout can be
                    // identified from the log.
                    throw new NotSupportedException(string.Format("Unexpected/unknown phone csv field headers/format: {0}",
                        string.Join(", ", csvProbe.Context.HeaderRecord)));
                }
            }

            if (result == CSVFormat.iMazing2)
            {
                // The same configuration object is reused for the parse pass. Turning off the
                // header record means the first row is read as data, which it is in this layout.
                config.HasHeaderRecord = false;
            }

            var results = new List<EntityObject>();
            using (var reader = dataCreator())
            using (var csv = new CsvReader(reader, config))
            {
                // Columns per format: iMazing2_6 (Call type, Date, Duration, Number, Contact)
                // gives time 1, duration 2, call type 0, name 4 and number 3. iExplorer (Contact,
                // Number, When, Duration, Type) gives time 2, duration 3, call type 4, name 0 and
                // number 1.
                var timeCol = result == CSVFormat.SomeApple || result == CSVFormat.iMazing2 || result == CSVFormat.iMazing2_6 ? 1 : 2;
                var durationCol = result == CSVFormat.SomeApple || result == CSVFormat.iMazing2 || result == CSVFormat.iMazing2_6 ? 2 : 3;
                var callTypeCol = result == CSVFormat.SomeApple ? 3 : result == CSVFormat.iMazing2 || result == CSVFormat.iMazing2_6 ? 0 : 4;
                var nameCol = result == CSVFormat.iMazing2 || result == CSVFormat.iMazing2_6 ? 4 : 0;
                // Only iMazing2 uses day-first dates with a two-digit year and no seconds. Every
                // other layout uses year-first dates with seconds.
                var timeformat = result == CSVFormat.iMazing2 ? "dd/MM/yy HH:mm" : "yyyy-MM-dd HH:mm:ss";

                // For layouts with a header, this Read consumes the header row so the loop starts
                // at the first call.
                if (result != CSVFormat.iMazing2)
                {
                    csv.Read();
                }

                while (csv.Read())
                {
                    // A date that does not match timeformat throws here, outside the duration try
                    // block, and fails the whole file.
                    var time = DateTime.ParseExact(csv[timeCol], timeformat, CultureInfo.InvariantCulture);
                    if (!isLocalTime)
                    {
                        time = time.ToLocalTime();
                    }

                    if (time > fetchedUntil)
                    {
                        if (lastEventTime == null || time > lastEventTime)
                        {
                            lastEventTime = time;
                        }

                        var direction = csv[callTypeCol];
                        var name = csv[nameCol];
                        // SomeApple rows keep an empty phone number, and their column 0 is used as
                        // the remote party.
                        var phoneNumber = string.Empty;
                        if (result == CSVFormat.iExplorer || result == CSVFormat.iExplorer2)
                        {
                            phoneNumber = csv[1];
                        }
                        else if (result == CSVFormat.iMazing2 || result == CSVFormat.iMazing2_6)
                        {
                            phoneNumber = csv[3];
                        }

                        dynamic signal = CreateSignal("PhoneCallSignal");
                        signal.BeginTime = time;

                        // SomeApple and iMazing2 durations are always h:mm:ss. The others are
                        // tried as m:ss first, then h:mm:ss. So "12:34" gives 12 minutes 34
                        // seconds, while "1:02:03" fails m:ss and gives 1 hour 2 minutes 3
                        // seconds.
                        var durationFormat = result == CSVFormat.SomeApple || result == CSVFormat.iMazing2 ? "h\\:mm\\:ss" : "m\\:ss";
                        try
                        {
                            // An empty duration gives a zero-length call that ends at its start
                            // time.
                            if (string.IsNullOrEmpty(csv[durationCol]))
                            {
                                signal.EndTime = time;
                            }
                            else if (result == CSVFormat.SomeApple)
                            {
                                signal.EndTime = time.Add(TimeSpan.ParseExact(csv[durationCol], durationFormat, CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                TimeSpan endTimeProbe;
                                // TryParseExact lets durations of an hour or more, which do not
                                // fit m:ss, fall through to the h:mm:ss attempt without an
                                // exception.
                                if (TimeSpan.TryParseExact(csv[durationCol], durationFormat, CultureInfo.InvariantCulture, out endTimeProbe))
                                {
                                    signal.EndTime = time.Add(endTimeProbe);
                                }
                                else
                                {
                                    durationFormat = "h\\:mm\\:ss";
                                    signal.EndTime = time.Add(TimeSpan.ParseExact(csv[durationCol], durationFormat, CultureInfo.InvariantCulture));
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // The error is logged with the value and the last format tried, then
                            // rethrown so the caller discards the whole batch.
                            Logger.Write(LogLevel.Error, exception, "Could not parse timespan '{0}' with format '{1}'.", csv[durationCol], durationFormat);
                            throw;
                        }

                        // Canceled counts as outgoing, and labels ending in FaceTime fold into the
                        // plain directions. Any other label is logged and the row is skipped.
                        switch (direction)
                        {
                            case "Incoming FaceTime":
                            case "Incoming":
                                signal.Direction = "Incoming";
                                break;

                            case "Outgoing FaceTime":
                            case "Outgoing":
                            case "Canceled":
                                signal.Direction = "Outgoing";
                                break;

                            case "Missed":
                                signal.Direction = "Missed call";
                                break;

                            default:
                                Logger.Write(LogLevel.Warning, "Skipping call with unknown call type {0} at {1} with {2} ({3}).", direction, time, phoneNumber, name);
                                continue;
                        }

                        signal.PhoneNumber = phoneNumber;
                        signal.RemoteParty = name;
                        results.Add(signal);
                    }
                    else
                    {
                        Logger.Write(
                            LogLevel.Debug,
                            "Skipping call log entry at '{0}' because of previously fetched data.",
                            time);
                    }
                }
            }

            return results;
        }

        /// <summary>Signature of given extraction methods.</summary>
        private delegate List<EntityObject> Extractor(Func<StreamReader> dataCreator, DateTime fetchedUntil, bool isLocalTime, ref DateTime? lastEventTime);

        /// <summary>
        /// Pulse this <see cref="ISignalTracker"/>.
        /// </summary>
        protected override void Pulse()
        {
            // Runs the four import kinds in a fixed order, each as its own batch and transaction.
            // Each batch reads FetchedUntil when it starts, so a newer mark stored by an earlier
            // batch in the same pulse makes later batches skip older entries. FetchState must
            // already be set by OnStart.
            var path = Configuration.Path;
            Logger.Write(LogLevel.Debug, "Handling call signals starting from {0}.", FetchState.GetMember("FetchedUntil"));

            if (Directory.Exists(path))
            {
                // log-*.csv (symbian export)
                try
                {
                    // These files go through their own routine because TryParseSymbianLogExport
                    // does not fit the Extractor signature. Failures are only logged, so the other
                    // kinds still run.
                    string[] symCSVs = Directory.GetFiles(path, "log-*.csv");
                    TryParseSymbianLogexport(symCSVs);
                }
                catch (Exception exception)
                {
                    Logger.Write(LogLevel.Error, exception, nameof(TryParseSymbianLogexport));
                }

                // callhistory.tsv (windows)
                var cbhTab = Path.Combine(path, "callhistory.tsv");
                // This format is read only from a file with exactly this name.
                if (File.Exists(cbhTab))
                {
                    TryParseLogexport(new string[] { cbhTab }, TryParseWindowsLogexport);
                }

                // calls-*.xml (android)
                var callsXML = Directory.GetFiles(path, "calls-*.xml");
                // An empty match list makes TryParseLogexport return at once.
                TryParseLogexport(callsXML, TryParseAndroidCallLog);

                // *.txt and *.csv (iOS)
                var allTXT = Directory.GetFiles(path, "*.csv").Union(Directory.GetFiles(path, "*.txt")).Except(Directory.GetFiles(path, "log-*.csv")).ToArray();
                // allTXT holds every .csv and .txt file except the log-*.csv files handled above.
                // Each must match one of the probed layouts, and a single unknown file makes the
                // whole group fail for this pulse.
                TryParseLogexport(allTXT, TryParseProbedCSV);
            }
            else
            {
                Logger.Write(LogLevel.Warning, "Monitored call file directory '{0}' does not exist.", path);
            }
        }

        /// <summary>
        /// Called when the signal tracker is being started.
        /// </summary>
        /// <param name="e">Signal tracker event arguments.</param>
        protected override void OnStart(SignalTrackerEventArgs e)
        {
            // Loads the single persisted state entity. Pulse and the import routines read and
            // write its FetchedUntil member without a null check, so it has to exist before the
            // base start runs.
            FetchState =
                DataContext.SelectSingle("From S In PhoneCsvSignalTrackerState Select S");
            if (FetchState == null)
            {
                // With no stored state, the mark starts at the newest cleansed call or message
                // signal. Data already present as cleansed signals is then not imported again.
                FetchState = DataContext.Model.Entities["PhoneCsvSignalTrackerState"].CreateEntityObject<EntityObject>();

                var dt = GetMostRecentSignalDate(new[]
                {
                    "CleansedPhoneCallSignal",
                    "CleansedShortMessageSignal",
                });

                // A MinValue result is replaced by 1970-01-01, so every entry after that date
                // counts as new.
                if (dt == DateTime.MinValue)
                {
                    dt = new DateTime(1970, 1, 1);
                }

                FetchState.SetMember("FetchedUntil", dt);
                // The state is saved immediately so the next start finds it even if no import ever
                // succeeds.
                DataContext.SaveObject(FetchState);
            }

            base.OnStart(e);
        }

        /// <summary>
        /// Tries to parse given log export files using a matching extraction method and importing the result.
        /// </summary>
        private void TryParseLogexport(string[] fileNames, Extractor extractor)
        {
            // Runs one extractor over a group of files as a single batch. Either every file parses
            // and the combined signals are stored together, or nothing from the group is stored.
            if (fileNames.Length == 0)
            {
                return;
            }

            try
            {
                // fetchedUntil is read once and passed to every file, so all files in the group
                // are filtered against the same mark. newFetchedUntil tracks the newest entry
                // found.
                var fetchedUntil = (DateTime)FetchState.GetMember("FetchedUntil");

                var newFetchedUntil = fetchedUntil;
                // lastEventTime passes by ref into each call and carries the newest time across
                // files. newFetchedUntil only ever moves forward from the stored mark.
                DateTime? lastEventTime = null;
                List<EntityObject> signals = new List<EntityObject>();
                foreach (var fileName in fileNames)
                {
                    try
                    {
                        Logger.Write(LogLevel.Debug, $"Processing call log file '{fileName}'.");
                        // The lambda lets an extractor open the file more than once, which
                        // TryParseProbedCSV needs for its probe and parse passes.
                        signals.AddRange(extractor(
                            () => new StreamReader(fileName), 
                            fetchedUntil, 
                            Configuration.IsLocalTime, 
                            ref lastEventTime));

                        if (lastEventTime.HasValue && lastEventTime.Value > newFetchedUntil)
                        {
                            newFetchedUntil = lastEventTime.Value;
                        }
                    }
                    catch (Exception exception)
                    {
                        Logger.Write(
                            LogLevel.Error, 
                            exception, 
                            "Failed to process call log file '{0}'.",
                            fileName);
                        // Returning here drops the signals already read from earlier files and
                        // leaves every file in place, so the whole group is retried on the next
                        // pulse.
                        return;
                    }
                }

                // If no file yields a new entry, neither the mark nor the files change, and those
                // files are read again on later pulses. In the grouping below, the key is
                // BeginTime and Direction formatted with the invariant culture, and the first
                // signal of each group in file order is kept. So the same 10:00 outgoing call
                // found in two overlapping exports is saved once.
                if (signals.Count > 0)
                {
                    // filter duplicate signals with the same begin time and direction
                    signals = signals
                        .GroupBy(s => string.Format(
                            CultureInfo.InvariantCulture, 
                            "{0} {1}", 
                            s.GetMember("BeginTime"), 
                            s.GetMember("Direction")))
                        .Select(g => g.First())
                        .ToList();

                    // Signals and the new mark are saved in one transaction, so a failure leaves
                    // neither stored. The rethrow reaches the outer catch, which only logs it and
                    // leaves the files in place.
                    DataContext.DbClient.BeginTransaction();
                    try
                    {
                        Logger.Write(LogLevel.Debug, $"Processed {signals.Count} call signals for storage.");

                        signals.ForEach(s => DataContext.SaveObject(s));

                        // remember last state
                        FetchState.SetMember("FetchedUntil", newFetchedUntil);
                        DataContext.SaveObject(FetchState);
                    }
                    catch
                    {
                        DataContext.DbClient.TryRollbackTransaction();
                        throw;
                    }

                    // The commit sits outside the try, so only errors while saving trigger the
                    // rollback.
                    DataContext.DbClient.TryCommitTransaction();

                    // mark files as imported or delete them
                    var importindicator = Guid.NewGuid();
                    foreach (var fileName in fileNames)
                    {
                        // All files of the batch share one GUID. Renaming to name.guid.imported
                        // takes the files out of the search patterns Pulse uses, and the GUID
                        // keeps a new export with the same name from clashing with an earlier
                        // renamed one.
                        if (Configuration.DeleteImportedFiles)
                        {
                            try
                            {
                                File.Delete(fileName);
                            }
                            catch (Exception exception)
                            {
                                // File errors after the commit are only logged. The data is
                                // already stored, and the raised FetchedUntil stops its entries
                                // from being imported again if the file remains.
                                Logger.Write(LogLevel.Error, exception, "Could not remove file '{0}'.", fileName);
                            }
                        }
                        else
                        {
                            var removalChanceName = fileName + "." + importindicator.ToString() + ".imported";
                            try
                            {
                                File.Move(fileName, removalChanceName);
                            }
                            catch (Exception exception)
                            {
                                Logger.Write(
                                    LogLevel.Error,
                                    exception,
                                    "Could not move file '{0}' to '{1}'.",
                                    fileName,
                                    removalChanceName);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors from reading the state or from the save are logged here so Pulse
                // continues with the next import kind.
                Logger.Write(LogLevel.Error, exception, "Failed to process call log files.");
            }
        }

        /// <summary>
        /// Tries to parse the symbian log export files.
        /// </summary>
        /// <param name="fileNames">Paths of CSV log export files.</param>
        private void TryParseSymbianLogexport(string[] fileNames)
        {
            // Collects new calls and messages from every log-*.csv file into one list and stores
            // them in one transaction. A file counts as imported only if it added at least one
            // signal, so files holding only older rows stay in place.
            List<EntityObject> signals = new List<EntityObject>();
            DateTime? lastEventTime = null;
            var fetchedUntil = (DateTime)FetchState.GetMember("FetchedUntil");
            var importedFiles = new List<string>();
            foreach (var fileName in fileNames)
            {
                var countBefore = signals.Count;
                TryParseSymbianLogExport(fileName, ref lastEventTime, fetchedUntil, signals);
                if (signals.Count > countBefore)
                {
                    importedFiles.Add(fileName);
                }
            }

            if (signals.Count > 0)
            {
                DataContext.DbClient.BeginTransaction();
                try
                {
                    signals.ForEach(s => DataContext.SaveObject(s));

                    // lastEventTime is non-null here, because every added signal came from a row
                    // that raised it. Its value is the newest new row time across all files.
                    FetchState.SetMember("FetchedUntil", lastEventTime);
                    DataContext.SaveObject(FetchState);

                }
                catch
                {
                    DataContext.DbClient.TryRollbackTransaction();
                    throw;
                }

                DataContext.DbClient.TryCommitTransaction();

                // Renaming happens after the commit, so a failed move is only logged and does
                // not roll back the stored signals.
                importedFiles.ForEach(f =>
                {
                    try
                    {
                        // Renamed files end in .imported, so the log-*.csv pattern no longer
                        // matches them.
                        File.Move(f, f + ".imported");
                    }
                    catch (Exception exception)
                    {
                        Logger.Write(LogLevel.Error, exception, "Could not move file '{0}' to '{1}'.", f, f + ".imported");
                    }
                });
            }
            
            // With deletion configured, the renamed copies are deleted. This check sits outside
            // the signals test, but importedFiles is empty whenever no signal was added.
            if (Configuration.DeleteImportedFiles)
            {
                importedFiles.ForEach(f =>
                    File.Delete(f + ".imported"));
            }
        }

        /// <summary>
        /// Expected syhmbian csv export header.
        /// </summary>
        private static readonly string[] ExpectedSymbianCsvHeader = {
            "Date", 
            "Time", 
            "Type", 
            "RemoteParty", 
            "Direction",
            "DurationType", 
            "Duration", 
            "Status", 
            "Subject", 
            "Number", 
            "SentData", 
            "RecvData",
            "MsgType", 
            "MsgTotalPart", 
            "MsgTotalSent", 
            "MsgTotalDelivered", 
            "MsgTotalFailed",
            "MsgTotalReceived"
        };

        /// <summary>
        /// Epoch. Used in android call log timestamps.
        /// </summary>
        private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
    }
}
