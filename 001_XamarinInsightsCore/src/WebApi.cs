/*
 * Sends queued payloads to the collector service. WebApi picks a journal for each blob by its
 * endpoint, enqueues the blob under that journal's lock and then saves the session; its instance
 * field must point at an initialized Core before anything is queued. HttpWebPoster builds a JSON
 * POST with optional gzip encoding and the API key header, and sends it synchronously over one
 * shared HttpClient. It returns the response text, or throws WebPostException for a transport
 * failure or a non-success status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Xamarin.InsightsCore.Json;
using Xamarin.InsightsCore.Resources;
using Xamarin.InsightsCore.States;

namespace Xamarin.InsightsCore
{
	/// <summary>
	/// A failed post; StatusCode in Data is set only when the server answered.
	/// </summary>
	class WebPostException : Exception
	{
		public WebPostException(string message, int? statusCode, Exception innerException) : base(message, innerException)
		{
			// A null status means no response arrived; otherwise Data holds the status as a boxed
			// int under "StatusCode".
			if (statusCode != null)
				Data["StatusCode"] = statusCode;
		}
	}

	/// <summary>
	/// The collector's side of the core: where blobs go and how big a journal may grow.
	/// </summary>
	class WebApi
	{
		/// <summary>
		/// The collector's base address: INSIGHTS_API_URL when set, else the global host.
		/// </summary>
		internal static string Host
		{
			// Read on each access, so changing the variable while running redirects later posts.
			get { return Environment.GetEnvironmentVariable("INSIGHTS_API_URL") ?? ApiHosts.Global; }
		}

		/// <summary>
		/// Must be set before QueueBlob or GetJournalFromCacheBlob runs, since both use it
		/// directly.
		/// </summary>
		internal Core instance;

		internal readonly IWebPoster Poster;

		public int MaximumFlushJournalSizeInBytes = Numbers.MaxJournalSize;

		public WebApi(IWebPoster poster)
		{
			Poster = poster;
		}

		/// <summary>
		/// Crash reports travel in the exception journal, so they are kept until sent.
		/// </summary>
		public void PostCrashReport(byte[] blob, string type)
		{
			QueueBlob(new ApiBlob(Api.CrashBlob, new CrashBlob { Blob = blob, BlobType = type }));
		}

		public void PostDeviceInformation()
		{
			QueueBlob(new ApiBlob(Api.Device, new DeviceInfo { DeviceInfoData = HardwareDetector.DeviceInfoData }));
		}

		void QueueBlob(ApiBlob blob)
		{
			var journal = GetJournalFromCacheBlob(blob);
			// The enqueue is locked on the journal object itself, while the session save runs
			// outside the lock.
			lock (journal)
				journal.Enqueue(blob);
			instance.JournalManager.SaveCurrentSession();
		}

		public Journal GetJournalFromCacheBlob(ApiBlob blob)
		{
			// Identity and device payloads share one journal, crash and crash-blob payloads share
			// another, and tracking has its own; any other endpoint gives null.
			switch (blob.Endpoint)
			{
				case Api.Identity:
				case Api.Device:
					return instance.JournalManager.IdentifyJournal;
				case Api.Track:
					return instance.JournalManager.TrackJournal;
				case Api.Crash:
				case Api.CrashBlob:
					return instance.JournalManager.ExceptionJournal;
			}
			return null;
		}
	}

	class DotNetPostWebApi : WebApi
	{
		public DotNetPostWebApi() : base(new HttpWebPoster())
		{
		}
	}

	/// <summary>
	/// Posts JSON over HttpClient to the collector, with the API key in the X-Api-Key header.
	/// </summary>
	class HttpWebPoster : IWebPoster
	{
		/// <summary>
		/// Static, so every poster shares its connections; the timeout applies to each request.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(Numbers.NetworkTimeoutLength) };

		public void WebPostBlob(string host, string apikey, ApiBlob blob)
		{
			// Blob posts are never compressed, and the URL is the host, a slash and the endpoint.
			Post(host + "/" + blob.Endpoint, apikey, Encoding.UTF8.GetBytes(blob.DataString), CompressionType.None);
		}

		public void WebPostString(string endpoint, string json, CompressionType compressionType = CompressionType.GZip)
		{
			WebPostBytes(endpoint, Encoding.UTF8.GetBytes(json), compressionType);
		}

		public void WebPostBytes(string endpoint, byte[] data, CompressionType compressionType = CompressionType.GZip)
		{
			// Takes the host from WebApi.Host and the key from Config.apiKey, not from arguments,
			// and compresses with gzip unless told otherwise.
			Post(WebApi.Host + "/" + endpoint, Config.apiKey, data, compressionType);
		}

		public IDictionary<string, string> TestPing(string host, string apiKey)
		{
			// Sends an empty JSON object; the answer must be a flat JSON object of string values,
			// or deserialization throws JsonException.
			return JsonSerializer.Deserialize<Dictionary<string, string>>(Post(host + "/" + Api.Ping, apiKey, Encoding.UTF8.GetBytes("{}"), CompressionType.None));
		}

		static string Post(string url, string apiKey, byte[] data, CompressionType compressionType)
		{
			var body = new MemoryStream();
			// The body is whatever IOWriter writes for the given compression; only GZip adds the
			// Content-Encoding header.
			IOWriter.WriteByteArrayToStream(body, data, compressionType);
			var content = new ByteArrayContent(body.ToArray());
			content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
			if (compressionType == CompressionType.GZip)
				content.Headers.ContentEncoding.Add("gzip");
			var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
			request.Headers.Add("X-Api-Key", apiKey);

			HttpResponseMessage response;
			try {
				// Blocks the calling thread until a response arrives or the timeout expires; a
				// timeout is wrapped here with no status code.
				response = client.Send(request);
			} catch (Exception ex) {
				throw new WebPostException("No answer from " + url + ": " + ex.Message, null, ex);
			}
			// Read even on failure so the server's text can go into the error message.
			var text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
			// Any non-2xx status, such as 401, appears both in the message and in
			// Data["StatusCode"].
			if (!response.IsSuccessStatusCode)
				throw new WebPostException("Posting to " + url + " failed: " + (int)response.StatusCode + " " + text, (int)response.StatusCode, null);
			return text;
		}
	}
}
