/*
 * Drives uploads of collected data. A NewDataToSave message starts at most one background
 * QueueData task. That task waits out a growing delay after network faults, pulls data from the
 * message processor and asks the worker to post it. The worker's NetworkTestCompleted message
 * returns to OnCommunicationCompleted, which counts or clears faults and hands journals to the
 * message processor. The shared networkFaults count drives both the delay and the retry after each
 * task.
 */
using Xamarin.InsightsCore.Json;
using System;
using System.Threading.Tasks;
using Xamarin.InsightsCore.Messaging;
using Xamarin.InsightsCore.States;
using System.Net.Http;
using ObjCRuntime;
using System.Threading;
namespace Xamarin.InsightsCore
{
	class CommunicationManager : IDisposable
	{
		volatile MessageProcessor messageProcessor;
		volatile CommunicationWorker communicationWorker;
        readonly object communicationWorkerLock; 
        readonly object communicationTaskLock = new object();

        readonly INetworkAvailability networkAvailability;

		/// <summary>
		/// Set when a trigger arrives while an upload task runs, and cleared when that task's
		/// continuation starts the next one.
		/// </summary>
		bool communicationQueued;

        Task communicationTask;
		CancellationTokenSource queueCancellationSource;

		const int baseQueueWaitTime = 5000;
		const int maximumQueueWaitTime = 3600000;

        int networkFaults;

		bool disposedValue;

		public CommunicationManager(string givenApiKey, MessageProcessor givenMessageProcessor, INetworkAvailability givenNetworkAvailability, IWebPoster givenWebPoster)
		{
            queueCancellationSource = new CancellationTokenSource();
            CoreMessaging.SubscribeToMessage(MessageBusEvent.NewDataToSave, OnNewDataToSave);
            CoreMessaging.SubscribeToMessage(MessageBusEvent.NetworkTestCompleted, OnNetworkTestCompleted);

            communicationWorkerLock = new object();

            communicationWorker = new CommunicationWorker(givenApiKey, givenNetworkAvailability, givenWebPoster);
            networkAvailability = givenNetworkAvailability;

            messageProcessor = givenMessageProcessor;
		}

		public void ResetFailures()
        {
            // With the count at zero, the task started here uploads without a backoff delay.
            networkFaults = 0;
            OnNewDataToSave(MessageBusEvent.NewDataToSave, null);
        }

		/// <summary>
		/// The wait before an upload after network faults: 5 s, then doubling, at most one hour.
		/// </summary>
		internal int QueueWaitTime
		{
			// Example: 1 fault gives 5000 ms, 2 give 10000 and 3 give 20000. 11 faults give 5000
			// << 10 = 5,120,000, which is capped to 3,600,000. The shift is limited to 20 and done
			// in long so it cannot overflow.
			get { return networkFaults == 0 ? 0 : (int)Math.Min((long)baseQueueWaitTime << Math.Min(networkFaults - 1, 20), maximumQueueWaitTime); }
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposedValue)
				return;

			CoreMessaging.UnSubscribeFromMessage(MessageBusEvent.NewDataToSave, OnNewDataToSave);
			CoreMessaging.UnSubscribeFromMessage(MessageBusEvent.NetworkTestCompleted, OnNetworkTestCompleted);

            queueCancellationSource.Cancel();

			disposedValue = true;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void OnNewDataToSave(MessageBusEvent name, object data)
		{
		    // Only one upload task runs at a time; a later trigger is remembered and runs after
		    // it, as does a retry after network faults. The lock keeps a trigger from slipping
		    // between the continuation's check and its clearing of the field.
		    lock (communicationTaskLock)
		        if (communicationTask == null)
		            communicationTask = Task
		                .Factory
		                .StartNew(QueueData)
		                .ContinueWith(updateTask =>
		                {
		                    updateTask.IgnoreExceptions();
		                    lock (communicationTaskLock)
		                    {
		                        communicationTask = null;
		                        if ((communicationQueued || networkFaults > 0) && !disposedValue)
		                        {
		                            communicationQueued = false;
		                            OnNewDataToSave(name, null);
		                        }
		                    }
		                });
		        else
		            communicationQueued = true;
		}

		private void OnNetworkTestCompleted(MessageBusEvent name, object data)
		{
			OnCommunicationCompleted(Task.FromResult((CommunicationWorker.CommunicationResult)data));
		}

		private void OnCommunicationCompleted(Task<CommunicationWorker.CommunicationResult> resultTask)
        {
            var result = resultTask.Result;
            if (result.Exception != null)
            {
                // A failure only matters while the journal still holds unsent data, which is then
                // handed back to the message processor. Only a failure with no StatusCode entry in
                // the exception data counts as a network fault, so a failure carrying a status
                // code does not lengthen the backoff.
                if (result.QueuedJournal.isDirty)
                {
                    if (result.Exception.Data["StatusCode"] == null)
                        networkFaults = networkFaults + 1;

                    messageProcessor.ProcessJournal(result.QueuedJournal);
                }
            }
            else
            {
                // Success clears the faults, so the continuation in OnNewDataToSave starts no
                // retry because of them.
                networkFaults = 0;
                messageProcessor.ProcessJournal(KnownJournals.OnSuccessfullyCommunicatedWithWebServer.Journal);
                MessageBusExtensions.SendMessage(MessageBusEvent.SuccessCommunication);
            }
        }

		private void QueueData()
		{
			// After network faults the upload waits first; a reset of the faults or disposal ends
			// the wait early.
			if (networkFaults > 0)
				SpinWait.SpinUntil(() => networkFaults == 0 || queueCancellationSource.IsCancellationRequested, QueueWaitTime);

			// Checked after the wait, since shutdown or disposal may have happened during it.
			if (InsightsCore.shuttingDown || disposedValue || Config.disableDataCommunication)
				return;

			var count = 0;
			// While the network is up and the worker is busy, this waits 1, 2, ... 20 ms in turn,
			// about 210 ms in all. If the worker is still busy after that, this run uploads
			// nothing. With no network the loop ends at once and the upload is tried anyway.
			while (networkAvailability.IsNetworkAvailable() && communicationWorker.IsBusy && count < 20)
			{
				SpinWait
					.SpinUntil(() => false, count + 1);
				count++;
			}

			if (count == 20)
				return;

			messageProcessor.PullData();
			
			if (communicationWorker != null)
				lock (communicationWorkerLock)
					if (communicationWorker != null)
						communicationWorker.TestCommunication();
		}
	}
}
