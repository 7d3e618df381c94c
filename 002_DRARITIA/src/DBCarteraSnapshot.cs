using System;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public partial class DBCarteraSnapshot
	{
		/// <summary>
		/// Same shape as WSCarteraSnapshot so a downloaded row maps field for field into local
		/// storage.
		/// </summary>
		int carteraClientesSnapshotId;
		string salesRepList;
		int mercadoId;
		string mercadoName;
		int regionId;
		string regionName;
		int vendedorId;
		string vendedorName;
		int clienteId;
		string clienteName;
		DateTime lastUpdatedOnServer;
		DateTime lastUpdatedOnLocal;

		/// <summary>
		/// SQLite-net uses this id as the table key, so inserting a second snapshot with the same
		/// id conflicts instead of adding a row.
		/// </summary>
		[PrimaryKey]
		public int CarteraClientesSnapshotId {
			set {
				this.carteraClientesSnapshotId = value;
			}
		}

		/// <summary>
		/// Columns come from the public properties, so renaming any of them changes the stored
		/// table layout.
		/// </summary>
		public string SalesRepList {
			set {
				this.salesRepList = value;
			}
		}

		public int MercadoId {
			set {
				this.mercadoId = value;
			}
		}

		public string MercadoName {
			set {
				this.mercadoName = value;
			}
		}

		public int RegionId {
			set {
				this.regionId = value;
			}
		}

		public string RegionName {
			set {
				this.regionName = value;
			}
		}

		public int VendedorId {
			set {
				this.vendedorId = value;
			}
		}

		public string VendedorName {
			set {
				this.vendedorName = value;
			}
		}

		public int ClienteId {
			set {
				this.clienteId = value;
			}
		}

		public string ClienteName {
			set {
				this.clienteName = value;
			}
		}

		/// <summary>
		/// Aging buckets and totals are declared in the other part of this partial class, next to
		/// the fields these setters write.
		/// </summary>
		public decimal Corriente {
			set {
				this.corriente = value;
			}
		}

		public decimal Hasta30 {
			set {
				this.hasta30 = value;
			}
		}

		public decimal De31Hasta60 {
			set {
				this.de31Hasta60 = value;
			}
		}

		public decimal De61Hasta90 {
			set {
				this.de61Hasta90 = value;
			}
		}

		public decimal De91Hasta120 {
			set {
				this.de91Hasta120 = value;
			}
		}

		public decimal Mas120 {
			set {
				this.mas120 = value;
			}
		}

		public decimal Cartera {
			set {
				this.cartera = value;
			}
		}

		public decimal VtasContado {
			set {
				this.vtasContado = value;
			}
		}

		public decimal VtasCredito {
			set {
				this.vtasCredito = value;
			}
		}

		public DateTime LastUpdatedOnServer {
			set {
				this.lastUpdatedOnServer = value;
			}
		}

		public DateTime LastUpdatedOnLocal {
			set {
				this.lastUpdatedOnLocal = value;
			}
		}

		/// <summary>
		/// SQLite-net needs a parameterless constructor to build rows when reading.
		/// </summary>
		public DBCarteraSnapshot ()
		{
		}
	}
}
