/*
 * Base catalog record with an integer primary key, description, active flag, order value and
 * last-update time, which the DB catalog types inherit. Descripcion and DeletedFlag are extra
 * views over the same two fields.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class WSBasicCatalog
	{
		int id;
		string description;
		bool activeFlag;
		short orderVal;
		DateTime lastUpdated;

		[PrimaryKey]
		public int Id {
			get { return this.id; }
			set {
				this.id = value;
			}
		}

		public string Description {
			get { return this.description; }
			set {
				this.description = value;
			}
		}

		public bool ActiveFlag {
			get { return this.activeFlag; }
			set {
				this.activeFlag = value;
			}
		}

		public short OrderVal {
			get { return this.orderVal; }
			set {
				this.orderVal = value;
			}
		}

		public DateTime LastUpdated {
			get { return this.lastUpdated; }
			set {
				this.lastUpdated = value;
			}
		}

		// The names the screens read (and query) for the same text and active flag.
		public string Descripcion { get { return description; } set { description = value; } }
		/// <summary>
		/// Stored as the negation of activeFlag, so setting either one flips the other.
		/// </summary>
		public bool DeletedFlag { get { return !activeFlag; } set { activeFlag = !value; } }
		public bool Dirty { get; set; }
		public WSBasicCatalog ()
		{
		}
	}
}
