using System;
using Newtonsoft.Json;

namespace DRARITIA
{
	public partial class WSCarteraSnapshot
	{
		/// <summary>
		/// Aging amounts and sales totals live in the other part of this partial class; only
		/// identity and timestamp fields are declared here.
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
		/// Every property is write-only, so Json.NET can fill these fields but nothing outside the
		/// class can read them through the property.
		/// </summary>
		public int CarteraClientesSnapshotId {
			set {
				this.carteraClientesSnapshotId = value;
			}
		}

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
		/// The six aging buckets run from current through more than 120 days; Cartera is kept as
		/// its own value, not computed from them here.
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
		/// Json.NET needs this parameterless constructor to create the object before setting
		/// properties.
		/// </summary>
		public WSCarteraSnapshot ()
		{
		}
	}
}
