using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Threading;

namespace Xamarin.InsightsCore
{
    /// <summary>
    /// The journals of one session: identify, track and exception, plus the journal of blobs being
    /// uploaded. Journals a previous session left on disk are read back by LoadJournals.
    /// </summary>
    class JournalManager
    {
        public readonly Journal IdentifyJournal;
        public readonly Journal TrackJournal;
        public readonly Journal ExceptionJournal;
        public readonly Journal UpstreamJournal;

        readonly string apiKey;

        public JournalManager(string apiKey)
        {
            this.apiKey = apiKey;
            var timestamp = Core.ConvertDateTimeIntoLogStamp(DateTime.UtcNow);
            IdentifyJournal = new Journal(apiKey, null, timestamp, "identify");
            TrackJournal = new Journal(apiKey, null, timestamp, "track");
            ExceptionJournal = new Journal(apiKey, null, timestamp, "exception");
            UpstreamJournal = new Journal(apiKey, null, timestamp, "upstream");
        }

        /// <summary>
        /// Moves every queued blob into the upstream journal, which is written to disk at once.
        /// </summary>
        public void Flush(bool wait = false)
        {
            // A journal another thread is filling right now is left for the next flush, so two
            // threads flushing from inside different journal locks cannot wait on each other; the
            // upload, which holds no journal, waits for it. The journals are emptied only once the
            // upstream journal is on disk.
            var held = new List<Journal>();
            try
            {
                foreach (var journal in new[] { IdentifyJournal, TrackJournal, ExceptionJournal })
                    if (Monitor.TryEnter(journal, wait ? Timeout.Infinite : 0))
                        held.Add(journal);
                lock (UpstreamJournal)
                {
                    foreach (var blob in held.SelectMany(journal => journal))
                        UpstreamJournal.Enqueue(blob);
                    UpstreamJournal.WriteToDisk();
                }
                foreach (var journal in held)
                    journal.Clear();
            }
            finally
            {
                foreach (var journal in held)
                    Monitor.Exit(journal);
            }
        }

        /// <summary>
        /// Writes the journals that changed and tells the communication manager there is new data.
        /// </summary>
        public void SaveCurrentSession()
        {
            // A journal another thread holds is written by that thread when it saves.
            foreach (var journal in new[] { IdentifyJournal, TrackJournal, ExceptionJournal, UpstreamJournal })
                if (Monitor.TryEnter(journal))
                    try
                    {
                        journal.WriteToDisk();
                    }
                    finally
                    {
                        Monitor.Exit(journal);
                    }
            MessageBusExtensions.SendMessage(MessageBusEvent.NewDataToSave);
        }

        /// <summary>
        /// Reads the blobs of the journal files of this key left by earlier sessions, and deletes
        /// those files; the caller queues the blobs again.
        /// </summary>
        public List<ApiBlob> LoadJournals()
        {
            var blobs = new List<ApiBlob>();
            foreach (var file in Directory.GetFiles(Insights.ApplicationInformation.DataPath, typeof(Journal) + "." + apiKey + ".*"))
            {
                Contract.DoesNotThrow(() => {
                    var bytes = System.IO.File.ReadAllBytes(file);
                    if (bytes.Length > 1 && bytes[0] == 0x1f && bytes[1] == 0x8b)
                        using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                        using (var plain = new MemoryStream())
                        {
                            gzip.CopyTo(plain);
                            bytes = plain.ToArray();
                        }
                    using (var json = JsonDocument.Parse(bytes))
                        foreach (var item in json.RootElement.GetProperty("items").EnumerateArray())
                            blobs.Add(new ApiBlob(item.GetProperty("Endpoint").GetString(), item.GetProperty("ApiRevision").GetInt32(), item.GetProperty("DataString").GetString()));
                }, "read journal '" + file + "'");
                DeleteJournal(Path.GetFileName(file));
            }
            return blobs;
        }

        /// <summary>
        /// The name is taken relative to the application's data path.
        /// </summary>
        public static void DeleteJournal(string journalFilename)
        {
            IOWriter.DeleteFile(Path.Combine(Insights.ApplicationInformation.DataPath, journalFilename));
        }
    }
}
