/*
 * Holds the case fields shown by the case edit form. Each Export name is the key the data form
 * binds and sets up editors by, so those names, not the C# names, must match the strings used
 * there. All values are strings except StatusAtencion, an index into the offered status list.
 */
using Foundation;
using UIKit;

namespace DRARITIA
{
	public class CasoInfo : NSObject
	{
		[Export("Caso")]
		public string CaseNum { get; set; }

		[Export("NumeroDeFactura")]
        public string InvoiceNum { get; set; }

		[Export("OrdenDeVenta")]
        public string OrderNum { get; set; }

		[Export("ClienteId")]
		public string CustNum { get; set; }

		[Export("Cliente")]
		public string CustomerName { get; set; }

		[Export("Giro")]
		public string Giro { get; set; }

		[Export("Descripción")]
		public string Desc { get; set; }

		[Export("Resolución")]
		public string Resolution { get; set; }

		[Export("Parte")]
		public string PartNum { get; set; }

		[Export("Categoria")]
		public string Categoria { get; set; }

		[Export("Cantidad")]
		public string Quantity { get; set; }

		[Export("Medida")]
		public string UOM { get; set; }

		[Export("PotencialDeVenta")]
		public string PotencialVenta { get; set; }
		
		[Export("StatusDeAtención")]
		public int StatusAtencion { get; set; }

		[Export("FechaDeCreación")]
		public string CreatedDate { get; set; }
	}
}
