/*
 * Keeps a string in the iOS standard user defaults with an in-memory copy. The stored value is
 * guarded by a base64 SHA-1 of the id plus the value, saved under the id with an "_h" suffix. The
 * first Value read loads and checks it. Each write updates memory at once and starts a background
 * task that copies both strings to disk and raises FlushedToDisk.
 */
using System;
using Foundation;
using System.Threading.Tasks;

namespace Xamarin.InsightsCore
{
	class CachedString
	{
		public readonly bool DoNotHash;

		string hash;
		string cache;

		readonly string id;

		volatile bool flushQueued;

		public delegate void SavedEventHandler(object sender);
		public event SavedEventHandler FlushedToDisk;

		public CachedString(string id, bool doNotHash = false)
		{
			this.id = id;
			DoNotHash = doNotHash;
		}

		bool loaded;

		/// <summary>
		/// Read from the user defaults on first use; a stored value whose hash does not match is
		/// dropped. Setting it queues a flush.
		/// </summary>
		public string Value
		{
			get
			{
				lock (lockObj)
				{
					if (!loaded)
					{
						var d = NSUserDefaults.StandardUserDefaults;
						cache = d.StringForKey(id);
						hash = Hash(cache);
						if (!DoNotHash && cache != null && d.StringForKey(id + "_h") != hash)
							cache = null;
						loaded = true;
					}
					return cache;
				}
			}
			set
			{
				lock (lockObj)
				{
					cache = value;
					hash = Hash(value);
					loaded = true;
				}
				QueueFlush();
			}
		}

		string Hash(string value)
		{
			if (DoNotHash || value == null)
				return null;
			using (var sha = System.Security.Cryptography.SHA1.Create())
				return Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id + value)));
		}

		void QueueFlush()
		{
            Task.Factory
                .StartNew(c => FlushToDisk((bool)c), true)
                .ContinueWith(ProcessFlushError, TaskContinuationOptions.OnlyOnFaulted);   
		}

		private void ProcessFlushError(Task task)
		{
			var ex = task.Exception;
            // Failures from the background write go to the exception catchers, flagged with
            // _insightsignore.
            if (ex != null)
                InsightsCore.ExceptionCatchers.ProcessUnhandledException(ex, new NSDictionary("_insightsignore", true));

			flushQueued = false;
		}

		object lockObj = new object();

		void FlushToDisk(bool fireEvent)
		{
			string newHash = null;
			string newCache;

			// Both strings are copied under the lock and written outside it, so readers of Value
			// are not held during disk I/O. When hash and cache are equal, as when both are null,
			// nothing is written.
			lock (lockObj)
			{
				if (hash == cache)
					return;

				newHash = hash;
				newCache = cache;
			}

			var d = NSUserDefaults.StandardUserDefaults;
			d.SetString(newCache, id);
            d.SetString(newHash, id + "_h");
            d.Synchronize();

			if (fireEvent && FlushedToDisk != null)
				FlushedToDisk(this);
		}
	}
}
