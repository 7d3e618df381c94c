using SQLite;

namespace DRARITIA
{
	/// <summary>
	/// A photo of a client; SelvinixId is the photo's id on the service.
	/// </summary>
	public class LaborVentaFotoInfo
	{
		[PrimaryKey, AutoIncrement]
		public int FotoLocalId { get; set; }
		public int SelvinixId { get; set; }
		public int ClienteId { get; set; }
		public string Archivo { get; set; }
	}
}
