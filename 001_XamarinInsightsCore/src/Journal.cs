/*
 * A queue of ApiBlob that numbers each blob as it arrives and saves itself as one JSON document,
 * {"items":[...]}, to a file under the data path. It deletes that file once emptied. Enqueue,
 * Clear, WriteToDisk and DeleteFile take a private queueLock, while callers such as JournalManager
 * lock the journal object itself, so the two locks are separate objects. The file name is fixed at
 * construction, and a size estimate is cached and refreshed only after a save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
    /// <summary>
    /// Enqueue and Clear hide the Queue methods rather than override them, so calls through a
    /// Queue&lt;ApiBlob&gt; reference skip the numbering, the lock and the file deletion.
    /// </summary>
    sealed class Journal : Queue<ApiBlob>
    {
        public string JournalName;
        /// <summary>
        /// Serves as both the creation stamp and the next entry index: each Enqueue stores it in
        /// the blob and increments it, so with stamp 1000 the blobs get 1000, 1001 and so on. The
        /// file name keeps the original stamp.
        /// </summary>
        public int Timestamp;
        /// <summary>
        /// Set by WriteToDisk when it saves a non-empty queue, and cleared when the size estimate
        /// is recomputed.
        /// </summary>
        bool changeSinceLastWrite = false;
        /// <summary>
        /// Set by Enqueue and read and cleared by WriteToDisk, both under queueLock, so a blob
        /// queued during a write is not marked as saved.
        /// </summary>
        volatile bool dirty = false;
        
        internal int lastJournalSaveTime;
        internal int lastUpdateTime;
        internal int approximateJournalSizeCache;

        readonly object queueLock = new object();

        /// <summary>
        /// True while the journal holds blobs the collector has not yet acknowledged.
        /// </summary>
        internal bool isDirty { get { return Count > 0; } }

        internal void AddLog(CustomEvent customEvent)
        {
            Utilities.CoreLog(JournalName + ": " + customEvent.Name + " " + string.Join(", ", customEvent.Attributes));
        }

        #region Delegates & Events -------------------------------------------------------------------------------------------------
        public delegate void SavedEventHandler(object sender);

        public event SavedEventHandler SavedJournal;
        private void OnSavedJournal()
        {
            if (SavedJournal != null)
                SavedJournal(this);
        }
        #endregion

        #region Constructors - Public ----------------------------------------------------------------------------------------------
        public Journal() : base() { SetJournalName(Core.ConvertDateTimeIntoLogStamp(DateTime.UtcNow), Device.Core.ApiKey); }

        public Journal(string apikey) : base() { SetJournalName(Core.ConvertDateTimeIntoLogStamp(DateTime.UtcNow), apikey); }

        /// <summary>
        /// The journalName argument is replaced by SetJournalName, so the name always comes from
        /// the key, stamp and unique key.
        /// </summary>
        public Journal(string apikey, string journalName, int timestamp, string uniqueKey) : base()
        {
            this.JournalName = journalName;
            this.Timestamp = timestamp;
            this.lastJournalSaveTime = Insights.Now;
            SetJournalName(Timestamp, apikey, uniqueKey);
        }
        #endregion

        internal void SetJournalName(int timestamp, string apiKey, string uniqueKey = null)
        {
            this.Timestamp = timestamp;

            // With key K, stamp 5 and unique key track this gives
            // Xamarin.InsightsCore.Journal.K.5.track.json, the pattern JournalManager.LoadJournals
            // searches for.
            this.JournalName = new JournalFilenameMangler()
            {
                ApiKey = apiKey,
                JournalName = typeof (Journal).ToString(),
                Timestamp = timestamp,
                UniqueKey = uniqueKey,
            }.ToString();
        }

        #region Load & Save ---------------------------------------------------------------------------------------------------------
        public string JsonRepresentation
        {
            get
            {
                // Each blob's Serialize text is wrapped in braces; two blobs give
                // {"items":[{a},{b}]} and an empty journal gives {"items":[]}.
                var sb = new StringBuilder("{\"items\":[");
                foreach (var blob in this)
                    sb.Append('{').Append(blob.Serialize()).Append("},");
                if (Count > 0)
                    sb.Length--; //removes comma
                return sb.Append("]}").ToString();
            }
        }

        public int ApproximateJournalSizeInBytes
        {
            get
            {
                // Only the head blob is serialized: the wrapped text plus 200 (4000*5/100) bytes
                // of slack is multiplied by Count. A 300-character head gives 314, plus 200 is
                // 514, and with 3 blobs the estimate is 1542. Between saves, and while the journal
                // is empty, the previous value is returned.
                if (this.changeSinceLastWrite && this.Count > 0)
                {
                    this.lastUpdateTime = Insights.Now;

                    var sb = new StringBuilder("{\"items\":[");
                    sb.Append('{').Append(this.Peek().Serialize()).Append("}");
                    sb.Append("]}");
                    this.approximateJournalSizeCache = this.Count * (sb.Length + (4000 * 5 / 100));
                    this.changeSinceLastWrite = false;
                }
                return this.approximateJournalSizeCache;
            }
        }

        internal void WriteToDisk()
        {
            lock (queueLock)
            {
                // Nothing is written unless a blob was queued since the last write; a dirty but
                // empty journal only has its file removed.
                if (dirty)
                {
                    if (Count > 0)
                    {
                        this.changeSinceLastWrite = true;
                    }
                    else
                    {
                        this.DeleteFile();
                        dirty = false;
                        return;
                    }
                }
                else
                    return;

                // Without a data path nothing is written, yet dirty is still cleared below, so the
                // same blobs are written only after the next Enqueue.
                if (Insights.ApplicationInformation != null && Insights.ApplicationInformation.DataPath != null)
                {
                    var path = Path.Combine(Insights.ApplicationInformation.DataPath, JournalName);

                    Contract.DoesNotThrow(() => {
                        IOWriter.WriteDiskImage(path, JsonRepresentation, CompressionMode.UntilFail);
                        // Raised only after WriteDiskImage returns, which also happens when it
                        // drops the write because of denied access or a missing directory.
                        OnSavedJournal();
                    }, "flush journal '" + JournalName + "' to disk");
                }
                dirty = false;
            }
        }
        #endregion
        #region Flushing Methods ----------------------------------------------------------------------------------------------------
        internal void DeleteFile()
        {
            lock (queueLock)
            {
                IOWriter.DeleteFile(Path.Combine(Insights.ApplicationInformation.DataPath, this.JournalName));
                int waitTime = 100;
                int retryCount = 3;
                // The file is checked up to three times, with sleeps of 200, 400 and 800 ms as
                // waitTime doubles before each one. The method returns as soon as the file is gone
                // and gives up quietly after the third wait.
                while (retryCount-- > 0)
                {
                    if (Device.platformServices.FileIO.FileExists(Path.Combine(Insights.ApplicationInformation.DataPath, this.JournalName)))
                        Utilities.Sleep(waitTime *= 2);
                    else
                        return;
                }
            }
        }
        #endregion

        #region Explicit Overrides --------------------------------------------------------------------------------------------------
        internal new void Enqueue(ApiBlob blob)
        {
            lock (queueLock)
            {
                blob.entryIndex = Timestamp++;

                blob.SequenceProcess();

                base.Enqueue(blob);
                dirty = true;
            }
        }

        public new void Clear()
        {
            lock (queueLock)
            {
                base.Clear();
                // dirty is left as it was, so a later WriteToDisk with the flag still set finds an
                // empty queue and deletes the file again.
                DeleteFile();
            }
        }
        #endregion

        public void Close()
        {
            lock (queueLock)
            {
                OnSavedJournal();
            }
        }
    }
}
