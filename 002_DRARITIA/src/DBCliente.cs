/*
 * Holds one client record as a row for the SQLite library. Each public property has a private
 * backing field that it stores and returns with no checks, so null strings and any int pass
 * through unchanged. ClienteId is marked as the primary key. The class carries the same fields as
 * WSCliente, plus UltimaActualizacion.
 */
using System;
using SQLite;
namespace DRARITIA
{
	public class DBCliente
	{
		private Int32 _ClienteId;
		private string _SelvinixId;
		private string _ClienteName;
		private string _PhoneNum;
		private string _Email;
		private string _Address1;
		private string _Colonia;
		private string _City;
		private string _State;
		private string _Country;
		private string _ZipCode;
		private string _CurrencyCode;
		private int _VendedorId;
		private int _RegionId;
		private int _MercadoId;
		private DateTime _UltimaActualizacion;

		/// <summary>
		/// Without AutoIncrement, an id left at its default of 0 is still a key value, so two such
		/// rows would clash on insert.
		/// </summary>
		[PrimaryKey]
		public int ClienteId {
			get { return _ClienteId; }
			set {
				_ClienteId = value;
			}
		}
		
		public string SelvinixId {
			get { return _SelvinixId; }
			set {
				_SelvinixId = value;
			}
		}
		
		public string ClienteName {
			get { return _ClienteName; }
			set {
				_ClienteName = value;
			}
		}
		
		public string PhoneNum {
			get { return _PhoneNum; }
			set {
				_PhoneNum = value;
			}
		}
		
		public string Email {
			get { return _Email; }
			set {
				_Email = value;
			}
		}
		
		public string Address1 {
			get { return _Address1; }
			set {
				_Address1 = value;
			}
		}
		
		public string Colonia {
			get { return _Colonia; }
			set {
				_Colonia = value;
			}
		}
		
		public string City {
			get { return _City; }
			set {
				_City = value;
			}
		}
		
		public string State {
			get { return _State; }
			set {
				_State = value;
			}
		}
		
		public string Country {
			get { return _Country; }
			set {
				_Country = value;
			}
		}
		
		public string ZipCode {
			get { return _ZipCode; }
			set {
				_ZipCode = value;
			}
		}
		
		public string CurrencyCode {
			get { return _CurrencyCode; }
			set {
				_CurrencyCode = value;
			}
		}
		
		/// <summary>
		/// These int ids read 0 when unset, so a missing id cannot be told apart from a real 0.
		/// </summary>
		public int VendedorId {
			get { return _VendedorId; }
			set {
				_VendedorId = value;
			}
		}

		public int RegionId {
			get { return _RegionId; }
			set {
				_RegionId = value;
			}
		}

		public int MercadoId {
			get { return _MercadoId; }
			set {
				_MercadoId = value;
			}
		}

		/// <summary>
		/// Not nullable, so a row that never had it set reads DateTime.MinValue rather than null.
		/// </summary>
		public DateTime UltimaActualizacion {
			get { return _UltimaActualizacion; }
			set {
				_UltimaActualizacion = value;
			}
		}
	}
}
