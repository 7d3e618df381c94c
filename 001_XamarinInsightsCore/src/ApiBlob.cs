/*
 * Holds one upload unit: an endpoint plus its payload. The payload is given either as a ready
 * string or as an envelope that is serialized on first need and then cached.
 */
using Xamarin.InsightsCore.Json;
using System.Text.Json.Serialization;

namespace Xamarin.InsightsCore
{
	class ApiBlob
	{
		public readonly int ApiRevision;

		string dataStringLazyCached;
		public string DataString
        {
            get
            {
                if (dataStringLazyCached == null)
                    LazyCacheDataString();

                return dataStringLazyCached;
            }
        }

		public readonly string Endpoint;

		[JsonIgnore]
		public readonly long Timestamp;
		[JsonIgnore]
		public readonly long InTimestampOrder;

		readonly Envelope envelope;

		internal int entryIndex;

		/// <summary>
		/// The blob as it stands in a journal file: its JSON object without the outer braces.
		/// </summary>
		public string Serialize()
		{
			var json = this.SerializeObject();
			// Strips the first and last character, which are the braces, so a serialized {"a":1}
			// becomes "a":1.
			return json.Substring(1, json.Length - 2);
		}

		[JsonIgnore]
		public int LengthInJournal { get { return Serialize().Length + 2; } }

		public ApiBlob(string endpoint, int apiRevision, string dataString)
		{
			this.Endpoint = endpoint;
			this.ApiRevision = apiRevision;
			this.dataStringLazyCached = dataString;
		}

		public ApiBlob(string endpoint, Envelope dataEnvelope)
		{
			this.Endpoint = endpoint;
			this.envelope = dataEnvelope;
		}

		public void LazyCacheDataString()
		{
			dataStringLazyCached = envelope.SerializeObject();
		}

		/// <summary>
		/// Fills the cache now, so a later DataString read does no serialization.
		/// </summary>
		public void SequenceProcess()
		{
			if (dataStringLazyCached == null)
				LazyCacheDataString();
		}
	}
}
