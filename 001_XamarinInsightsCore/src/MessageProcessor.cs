/*
 * Turns identify, track and exception calls into blobs queued on the journals of
 * Webapi.instance.JournalManager, and moves blobs between those journals and the upstream journal
 * for upload. Each call locks the target journal object, the same object JournalManager.Flush and
 * SaveCurrentSession try to enter; because Monitor is re-entrant, a flush or save started inside
 * the call can still include that journal. Before queuing, a call compares the cached size
 * estimate plus the new blob with MaximumFlushJournalSizeInBytes. The limit and the posting calls
 * come from the webapi passed in, while the journals come from Webapi.instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.InsightsCore
{
    class MessageProcessor
    {
        private WebApi Webapi;
        private volatile bool dirtied = false;
        private volatile string userIdentity;
        
        public string UserIdentity { set { userIdentity = value; } }

        public MessageProcessor(WebApi webapi) { Webapi = webapi; }
        /// <summary>
        /// Kept private so a processor cannot be made without a webapi.
        /// </summary>
        private MessageProcessor() { }

        #region API Implementation - Public ----------------------------------------------------------------------------------------
        public void Identify(string uid, string key, string value)
        {
            Identify(uid, new Dictionary<string, string>() { { key, value } });
        }

        /// <summary>
        /// A null uid is ignored, null data counts as empty, and empty data queues and saves
        /// nothing.
        /// </summary>
        public void Identify(string uid, IDictionary<string, string> data)
        {
            if (uid == null)
                return;

            lock (Webapi.instance.JournalManager.IdentifyJournal)
            {
                data = data ?? new Dictionary<string, string>();

                Utilities.CoreLog("Identifying '" + uid + "' with (" + data.Count() + "):");
                foreach (var kv in data)
                    Utilities.CoreLog("  > '" + kv.Key + "' = '" + kv.Value + "'");

                if (data != null && data.Count > 0)
                {
                    bool flushJournal = false;

                    lock (Webapi.instance.JournalManager.IdentifyJournal)
                    {
                        foreach (var entry in data)
                        {
                            // Ids follow the journal's count, so three entries into an empty
                            // journal get 1, 2 and 3.
                            ulong journal_id = (ulong)Webapi.instance.JournalManager.IdentifyJournal.Count + 1;
                            IdentifyBlob blob = new IdentifyBlob(Webapi.instance.journalOwnerId, journal_id, uid, entry.Key, entry.Value);

                            // When the estimated size plus this blob would reach the flush limit,
                            // a flush is requested; the blob is queued all the same and leaves
                            // with the flushed journal.
                            if (Webapi.instance.JournalManager.IdentifyJournal.Count > 0 && Webapi.instance.JournalManager.IdentifyJournal.ApproximateJournalSizeInBytes >= this.Webapi.MaximumFlushJournalSizeInBytes - blob.LengthInJournal)
                                flushJournal = true;
                            Webapi.instance.JournalManager.IdentifyJournal.Enqueue(blob);
                        }
                    }

                    // The flush comes after the loop, so every blob of this call leaves together;
                    // the session is saved whether or not a flush ran.
                    if (flushJournal)
                        Webapi.instance.JournalManager.Flush();

                    Webapi.instance.JournalManager.SaveCurrentSession();
                }
            }
        }

        public void Track(string uid, string key, string value)
        {
            Track(uid, new Dictionary<string, string>() { { key, value } });
        }

        /// <summary>
        /// A null table is logged as False and passed to the blob as null.
        /// </summary>
        public void Track(string uid, IDictionary<string, string> table = null)
        {
            lock (Webapi.instance.JournalManager.TrackJournal)
            {
                // Timer keys are matched or dropped here, before the data is logged or queued.
                if (table != null)
                    Utilities.SanitizeTrackData(ref table);

                Utilities.CoreLog("Tracking '" + uid + "' with (" + (table != null) + "):");
                if (table != null)
                    foreach (var kv in table)
                        Utilities.CoreLog("  > '" + kv.Key + "' = '" + kv.Value + "'");

                // track it
                var trackBlob = new TrackBlob(Webapi.instance.journalOwnerId, (ulong)Webapi.instance.JournalManager.TrackJournal.Count + 1, uid, table);
                
                bool flushJournal = false;
                // The first blob is always queued, however large, because the check needs Count >
                // 0. A blob that would overflow is queued and leaves with the flushed journal.
                if (Webapi.instance.JournalManager.TrackJournal.Count > 0 && Webapi.instance.JournalManager.TrackJournal.ApproximateJournalSizeInBytes >= this.Webapi.MaximumFlushJournalSizeInBytes - trackBlob.LengthInJournal)
                    flushJournal = true;
                Webapi.instance.JournalManager.TrackJournal.Enqueue(trackBlob);

                if (flushJournal)
                    Webapi.instance.JournalManager.Flush();

                Webapi.instance.JournalManager.SaveCurrentSession();
            }
        }

        /// <summary>
        /// Goes straight to the webapi's ForceWrite without touching the journals here.
        /// </summary>
        public void Save()
        {
            Webapi.instance.ForceWrite();
        }

        public void SubmitException(Exception exception = null, ExceptionSource source = ExceptionSource.User, Insights.Severity Severity = Insights.Severity.Warning)
        {
            SubmitException(exception, null, source, Severity);
        }

        public void SubmitException(Exception exception, System.Collections.IDictionary extraData, ExceptionSource source = ExceptionSource.User, Insights.Severity Severity = Insights.Severity.Warning)
        {
            if (exception == null)
                return;

            lock (Webapi.instance.JournalManager.ExceptionJournal)
            {
                Utilities.CoreLog("Submitting exception: " + exception.Message);

                string source_tag = null;

                switch (source)
                {
                    case ExceptionSource.User:
                        source_tag = "user";
                        break;
                    case ExceptionSource.Internal:
                        source_tag = "internal";
                        break;
                    case ExceptionSource.Unhandled:
                        source_tag = "unhandled";
                        break;
                    default:
                        source_tag = "unknown";
                        break;
                }

                var d = new Dictionary<string, string>();
                
                // Extra data is flattened to strings; a null value stays null.
                if (extraData != null)
                    foreach (var key in extraData.Keys)
                        d[key.ToString()] = extraData[key]?.ToString();

                // The four fixed keys are set after the extra data, so an extra entry with the
                // same name is overwritten.
                d["lineNumber"] = exception.LineNumber().ToString();
                d["methodName"] = exception.MethodName();
                d["builtStackTrace"] = exception.BuildStackTrace();
                d["source"] = source_tag;

                // Gets the journal's Timestamp, the index Enqueue is about to assign, where the
                // other journals use count plus one.
                var blob = new ExceptionBlob(Webapi.instance.journalOwnerId, Webapi.instance.JournalManager.ExceptionJournal.Timestamp, exception, d, Severity);
                bool flushJournal = false;
                if (Webapi.instance.JournalManager.ExceptionJournal.Count > 0 && Webapi.instance.JournalManager.ExceptionJournal.ApproximateJournalSizeInBytes >= this.Webapi.MaximumFlushJournalSizeInBytes - blob.LengthInJournal)
                    flushJournal = true;
                Webapi.instance.JournalManager.ExceptionJournal.Enqueue(blob);

                // Unlike Identify and Track, this either flushes or saves, not both.
                if (flushJournal)
                    Webapi.instance.JournalManager.Flush();
                else
                    Webapi.instance.JournalManager.SaveCurrentSession();
            }
        }

        public void SubmitException(Exception exception, string key, string value, ExceptionSource source = ExceptionSource.User, Insights.Severity Severity = Insights.Severity.Warning)
        {
            SubmitException(exception, new Dictionary<string, string>() { { key, value } }, source, Severity);
        }

        /// <summary>
        /// Recorded as Unhandled with Error severity; Insights.Save then runs after the journal
        /// lock is released.
        /// </summary>
        public void SubmitUnhandledException(Exception exception, System.Collections.IDictionary extraData = null)
        {
            SubmitException(exception, extraData, ExceptionSource.Unhandled, Insights.Severity.Error);
            Insights.Save();
        }

        /// <summary>
        /// Crash blobs bypass the journals and go straight to PostCrashReport.
        /// </summary>
        public void SubmitCrashBlob(byte[] blob, string type)
        {
            Webapi.PostCrashReport(blob, type);
        }

        /// <summary>
        /// Device information is posted directly rather than journaled.
        /// </summary>
        public void SubmitDeviceInfo()
        {
            Webapi.PostDeviceInformation();
        }

        /// <summary>
        /// Internal errors are recorded with Error severity and then force-written at once.
        /// </summary>
        public void SubmitInternalException(Exception exception)
        {
            SubmitException(exception, null, ExceptionSource.Internal, Insights.Severity.Error);
            Webapi.instance.ForceWrite();
        }
        #endregion

        #region Syncing & Version Migration -------------------------------------------------------------------------------------------
        /// <summary>
        /// Blobs with no matching journal are dropped; the others get new indices from Enqueue,
        /// replacing the ones they had.
        /// </summary>
        public void AddBlobsToCurrentCache(IEnumerable<ApiBlob> blobs)
        {
            foreach (var blob in blobs)
            {
                var targetJournal = Webapi.GetJournalFromCacheBlob(blob);
                if (targetJournal != null)
                    targetJournal.Enqueue(blob);
            }
        }

        /// <summary>
        /// Moves the queued blobs into the upstream journal and returns it for sending.
        /// </summary>
        public Journal PullData()
        {
            // Waits for all three journal locks, so every blob queued before they are taken moves
            // across, then returns the live upstream journal rather than a copy.
            Webapi.instance.JournalManager.Flush(true);
            return Webapi.instance.JournalManager.UpstreamJournal;
        }

        /// <summary>
        /// Hands the blobs of a journal that could not be sent back to their journals.
        /// </summary>
        public void ProcessJournal(Journal journal)
        {
            ApiBlob[] blobs;
            // The blobs are copied and the journal cleared under its own lock, so a blob cannot be
            // handed back twice; Clear also deletes the journal's file.
            lock (journal)
            {
                blobs = journal.ToArray();
                journal.Clear();
            }
            // Each blob goes back to the journal GetJournalFromCacheBlob picks, under that
            // journal's lock; blobs with no match are dropped.
            foreach (var blob in blobs)
            {
                var targetJournal = Webapi.GetJournalFromCacheBlob(blob);
                if (targetJournal != null)
                    lock (targetJournal)
                        targetJournal.Enqueue(blob);
            }
            // Writes the three source journals so the returned blobs are on disk again.
            SyncSave();
        }

        public void Dispose()
        {
            SyncSave();
        }

        /// <summary>
        /// Takes no journal lock here; WriteToDisk uses each journal's queueLock and returns early
        /// for a journal with nothing new.
        /// </summary>
        public void SyncSave()
        {
            Webapi.instance.JournalManager.TrackJournal.WriteToDisk();
            Webapi.instance.JournalManager.IdentifyJournal.WriteToDisk();
            Webapi.instance.JournalManager.ExceptionJournal.WriteToDisk();
        }
        #endregion
        #region Enums ------ --------------------------------------------------------------------------------------------------------
        /// <summary>
        /// These values map to the tags user, internal and unhandled in SubmitException; any other
        /// value is tagged unknown.
        /// </summary>
        internal enum ExceptionSource : int
        {
            User = 0,
            Internal = 1,
            Unhandled = 2
        }
        #endregion
    }
}
