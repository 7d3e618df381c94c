/*
 * Follows the same layout as the mercado pair: WSRegion has the plain fields, and DBRegion adds
 * UltimaActualizacion with RegionId as primary key. MercadoId is a plain int column with no
 * constraint in this code.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class WSRegion
	{
		public int RegionId { get; set; }
		public int MercadoId { get; set; }
		public String SelvinixId { get; set; }
		public String RegionDesc { get; set; }
		public int GerenteId { get; set; }
	}

	public class DBRegion
	{
		[PrimaryKey]
		public int RegionId { get; set; }
		public int MercadoId { get; set; }
		public String SelvinixId { get; set; }
		public String RegionDesc { get; set; }
		public int GerenteId { get; set; }
		public DateTime UltimaActualizacion { get; set; }
	}
}
