/*
 * Defines one local table row of a snapshot, which sqlite-net maps from its public properties. The
 * row holds the snapshot id as its key, a sales-rep list string, and id and name pairs for
 * mercado, region, vendedor and cliente. It also holds six amounts from Corriente to Mas120, then
 * Cartera, VtasContado, VtasCredito and two timestamps. Its property names and types match
 * WSCarteraSnapshot one for one, so a received record can be moved into a row property by
 * property. Unlike CarteraChartItem, it has no Per values.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public partial class DBCarteraSnapshot
	{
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
		/// This key has no AutoIncrement, so the id is taken as given, or 0 if never set, and a
		/// second Insert with the same id fails on the key constraint.
		/// </summary>
		[PrimaryKey]
		public int CarteraClientesSnapshotId {
			get { return this.carteraClientesSnapshotId; }
			set {
				this.carteraClientesSnapshotId = value;
			}
		}

		/// <summary>
		/// Stored as one text column; this class never splits or parses it.
		/// </summary>
		public string SalesRepList {
			get { return this.salesRepList; }
			set {
				this.salesRepList = value;
			}
		}

		public int MercadoId {
			get { return this.mercadoId; }
			set {
				this.mercadoId = value;
			}
		}

		public string MercadoName {
			get { return this.mercadoName; }
			set {
				this.mercadoName = value;
			}
		}

		public int RegionId {
			get { return this.regionId; }
			set {
				this.regionId = value;
			}
		}

		public string RegionName {
			get { return this.regionName; }
			set {
				this.regionName = value;
			}
		}

		public int VendedorId {
			get { return this.vendedorId; }
			set {
				this.vendedorId = value;
			}
		}

		public string VendedorName {
			get { return this.vendedorName; }
			set {
				this.vendedorName = value;
			}
		}

		public int ClienteId {
			get { return this.clienteId; }
			set {
				this.clienteId = value;
			}
		}

		public string ClienteName {
			get { return this.clienteName; }
			set {
				this.clienteName = value;
			}
		}

		public decimal Corriente {
			get { return this.corriente; }
			set {
				this.corriente = value;
			}
		}

		public decimal Hasta30 {
			get { return this.hasta30; }
			set {
				this.hasta30 = value;
			}
		}

		public decimal De31Hasta60 {
			get { return this.de31Hasta60; }
			set {
				this.de31Hasta60 = value;
			}
		}

		public decimal De61Hasta90 {
			get { return this.de61Hasta90; }
			set {
				this.de61Hasta90 = value;
			}
		}

		public decimal De91Hasta120 {
			get { return this.de91Hasta120; }
			set {
				this.de91Hasta120 = value;
			}
		}

		public decimal Mas120 {
			get { return this.mas120; }
			set {
				this.mas120 = value;
			}
		}

		public decimal Cartera {
			get { return this.cartera; }
			set {
				this.cartera = value;
			}
		}

		public decimal VtasContado {
			get { return this.vtasContado; }
			set {
				this.vtasContado = value;
			}
		}

		public decimal VtasCredito {
			get { return this.vtasCredito; }
			set {
				this.vtasCredito = value;
			}
		}

		/// <summary>
		/// These two dates are separate columns; nothing here sets either, so both read
		/// DateTime.MinValue until assigned.
		/// </summary>
		public DateTime LastUpdatedOnServer {
			get { return this.lastUpdatedOnServer; }
			set {
				this.lastUpdatedOnServer = value;
			}
		}

		public DateTime LastUpdatedOnLocal {
			get { return this.lastUpdatedOnLocal; }
			set {
				this.lastUpdatedOnLocal = value;
			}
		}

		public DBCarteraSnapshot ()
		{
		}
	}
}
