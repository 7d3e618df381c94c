/*
 * Posts collected data through the injected IWebPoster and reports the outcome on the message bus.
 * TestCommunication sends the upstreamed-data journal gzipped and clears it once posted. It
 * answers with NetworkTestCompleted, carrying the journal and, on failure, the exception. IsBusy
 * is true while a post runs, so callers can wait or skip.
 */
using System;
using System.Text;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.States;
using Xamarin.InsightsCore.Messaging;
using System.Net.Http;
using ObjCRuntime;
using Xamarin.InsightsCore.Enums;
using System.Text.RegularExpressions;

namespace Xamarin.InsightsCore
{
	class CommunicationWorker
	{
        private readonly INetworkAvailability networkAvailability;
		private readonly IWebPoster webPoster;
		
		private bool communicationQueued;

        public struct CommunicationResult
        {
            public Exception Exception;
            public Journal QueuedJournal;
        }

        readonly string apiKey;

		public bool IsBusy { get; private set; }

        static readonly Regex emptyJournal = new Regex(@"^{""firstTimestamp"":\d+,""logs"":\[\]}$");

		public CommunicationWorker(string apiKey)
		{
			this.apiKey = apiKey;
		}

		public CommunicationWorker(string apiKey, INetworkAvailability networkAvailability) : this(apiKey)
		{
            this.networkAvailability = networkAvailability;
		}

        public CommunicationWorker(string apiKey, INetworkAvailability networkAvailability, IWebPoster webPoster) : this(apiKey, networkAvailability)
        {
			this.webPoster = webPoster;
        }

		internal void SendData(string data)
		{
			SendData(Encoding.UTF8.GetBytes(data), CompressionType.None);
		}

		/// <summary>
		/// Posts raw bytes to the events endpoint. A failure is sent as FailedCommunication with
		/// the exception only when it is a WebPostException; any other exception type is sent as
		/// null.
		/// </summary>
		void SendData(byte[] data, CompressionType compressionType)
		{
			IsBusy = true;

			try {
				webPoster.WebPostBytes("events", data, compressionType);
                MessageBusExtensions.SendMessage(MessageBusEvent.SuccessCommunication);
			} catch (Exception ex) {
				MessageBusExtensions.SendMessage(MessageBusEvent.FailedCommunication, ex as WebPostException);
			} finally {
				IsBusy = false;
			}
		}

        public void TestCommunication()
        {
            // A call made while a post is running does nothing and sends no completion message.
            if (IsBusy)
                return;

			// Taken before the post, so Analysis.OnUpstreamedData gets the time the upload began.
			var tick = DateTime.Now;

			var upstreamedData = KnownJournals.OnUpstreamedData.Journal;

			try {
				IsBusy = true;
				// web post the Journal synchronously with no callback here
				// The journal is held while it is posted, so nothing flushed into it meanwhile is
				// cleared unsent.
				lock (upstreamedData) {
					webPoster.WebPostString(Resources.Api.Collected, upstreamedData.SerializeObject(), CompressionType.Gzip);
					upstreamedData.Clear();
				}

			    if (upstreamedData != null)
					Analysis.OnUpstreamedData(upstreamedData, tick);
			
				MessageBusExtensions.SendMessage<CommunicationResult>(MessageBusEvent.NetworkTestCompleted, new CommunicationResult() {
					QueuedJournal = upstreamedData
				});
				MessageBusExtensions.SendMessage(MessageBusEvent.SuccessCommunication);
            }
            catch (Exception ex)
            {
                // The failure is logged as a NetworkError event in the communication-error
                // journal. The uncleared journal goes back with the exception so the manager can
                // count the fault and process the journal.
                Journal errorJournal = KnownJournals.OnCommunicationError.Journal;

                errorJournal.AddLog(new CustomEvent("Insights/Error")
                {
                    Attributes = {
                        { "Id", "NetworkError" },
                        { "ExpectedPing", true },
                        { "Status", "Disconnected" }
                    }
                });

		        MessageBusExtensions.SendMessage(MessageBusEvent.NetworkTestCompleted, new CommunicationResult() {
		            Exception = ex,
		            QueuedJournal = upstreamedData
		        });
            } finally
		    {
		        IsBusy = false;
		    }
        }
	}
}
