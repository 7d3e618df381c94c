/*
 * WSMercado and DBMercado carry the same four fields. DBMercado adds an UltimaActualizacion
 * timestamp and marks MercadoId as the SQLite primary key.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SQLite;

namespace DRARITIA
{
	public class WSMercado
	{
		public int MercadoId { get; set; }
		public String SelvinixId { get; set; }
		public String MercadoDesc { get; set; }
		public int GerenteId { get; set; }
	}

	public class DBMercado
	{
		/// <summary>
		/// Only one row per MercadoId can exist in the table.
		/// </summary>
		[PrimaryKey]
		public int MercadoId { get; set; }
		public String SelvinixId { get; set; }
		public String MercadoDesc { get; set; }
		public int GerenteId { get; set; }
		public DateTime UltimaActualizacion { get; set; }
	}
}
