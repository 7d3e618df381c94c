using System;
using Newtonsoft.Json;

namespace DRARITIA
{
	/// <summary>
	/// Common shape of every simple lookup list: id, text, active flag, sort order and last change
	/// time.
	/// </summary>
	public class WSBasicCatalog
	{
		int id;
		string description;
		bool activeFlag;
		/// <summary>
		/// Stored as short, so sort values above 32767 do not fit.
		/// </summary>
		short orderVal;
		DateTime lastUpdated;

		public int Id {
			set {
				this.id = value;
			}
		}

		public string Description {
			set {
				this.description = value;
			}
		}

		public bool ActiveFlag {
			set {
				this.activeFlag = value;
			}
		}

		public short OrderVal {
			set {
				this.orderVal = value;
			}
		}

		public DateTime LastUpdated {
			set {
				this.lastUpdated = value;
			}
		}
		/// <summary>
		/// Json.NET and subclasses rely on this parameterless constructor.
		/// </summary>
		public WSBasicCatalog ()
		{
		}
	}
}
