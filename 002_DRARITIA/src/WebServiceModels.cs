using System;
using Foundation;
using UIKit;
using SQLite;

namespace DRARITIA
{
	// Proyecto
	public class WSProyecto
	{
		public int? ProyectoId { get; set; }

		public string ProyectoDesc { get; set; }

		public bool DeletedFlag { get; set; }
	}

	/// <summary>
	/// Form entity for logging sales work; it derives from NSObject and its properties are exported
	/// so the Telerik data form can bind to them.
	/// </summary>
	public class LaborVentaNewProyecto : NSObject
	{
    		/// <summary>
    		/// The exported name differs from the C# property name; the form binds and is configured
    		/// with the exported name.
    		/// </summary>
    		[Export("Proyecto")]
    		public int ProyectoId { get; set; }

		[Export("Metros")]
		public float Metros { get; set; }
	}

	// Caso
	public class WSCaso
	{
		public int CaseNum { get; set; }

		public int CustNum { get; set; }

		public string CustomerName { get; set; }

		public string Giro { get; set; }

		public string Description { get; set; }

		public string Resolution { get; set; }

		public string PartNum { get; set; }

		public string PartDescription { get; set; }

		public string Categoria { get; set; }

		public string Quantity { get; set; }

		public string UOM { get; set; }

		public int PotencialVenta { get; set; }

		public int OrderNum { get; set; }

		public int InvoiceNum { get; set; }

		public string StatusAtencion { get; set; }

		public string CaseStatus { get; set; }

		public DateTime CreatedDate { get; set; }
	}

	/// <summary>
	/// A case as kept on the device: the web service fields plus a local key and a device-side
	/// change date. Its table is the one the case screens query.
	/// </summary>
	[Table("TBLCasos")]
	public class DBCaso : WSCaso
	{
		/// <summary>
		/// Updates find their row through this key, so it must stay the same as the stored row's.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int CasoLocalId { get; set; }

		public DateTime MobileLastUpdate { get; set; }

		// 1 once the service has the row as stored; a saved edit (a new DBCaso) leaves it 0 until uploaded.
		public int Synced { get; set; }
		public string ResponseFileName { get; set; }
		public DateTime UltimaActualizacion { get { return MobileLastUpdate; } set { MobileLastUpdate = value; } }
		[Ignore] public int Id { get { return CasoLocalId; } }
	}
}
