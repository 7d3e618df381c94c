/*
 * Carries one snapshot record received as JSON. It holds a snapshot id, a sales-rep list string,
 * and id and name pairs for mercado, region, vendedor and cliente. It also holds six amounts from
 * Corriente to Mas120, then Cartera, VtasContado, VtasCredito and two timestamps. Every property
 * is a plain get/set over its field, with no checks or conversion. Its property names and types
 * match DBCarteraSnapshot one for one.
 */
using System;
using Newtonsoft.Json;

namespace DRARITIA
{
	public partial class WSCarteraSnapshot
	{
		/// <summary>
		/// A JSON payload that omits a member leaves its field at the type default: 0, null or
		/// DateTime.MinValue.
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
		/// Json.NET fills these fields through the properties.
		/// </summary>
		public int CarteraClientesSnapshotId {
			get { return this.carteraClientesSnapshotId; }
			set {
				this.carteraClientesSnapshotId = value;
			}
		}

		/// <summary>
		/// Kept as one string exactly as sent; nothing here splits it.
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

		/// <summary>
		/// With no attributes, Json.NET matches JSON names to these property names, ignoring case
		/// by default, so renaming a property changes which member gets read.
		/// </summary>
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
		/// A JSON value that Json.NET cannot read as a date makes deserialization throw rather than
		/// leave the default.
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
		public WSCarteraSnapshot ()
		{
		}
	}
}
