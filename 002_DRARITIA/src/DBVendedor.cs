/*
 * Holds one SQLite row per salesperson, keyed by PersonId, filled field by field from a User in
 * DBHelper.AddVendedor and stamped with the local time in UltimaActualizacion.
 */
using System;
using SQLite;

namespace DRARITIA
{
	public class DBVendedor
	{
		[PrimaryKey]
		public int PersonId { get; set; }
		public string SelvinixId { get; set; }
		public string PersonName { get; set; }
		public string Email { get; set; }
		public string RoleId { get; set; }
		public string RoleName { get; set; }
		public string Username { get; set; }
		public int RegionId { get; set; }
		public string RegionName { get; set; }
		public int MercadoId { get; set; }
		public string MercadoName { get; set; }
		public bool ActiveFlag { get; set; }
		public DateTime UltimaActualizacion { get; set; }
	}
}
