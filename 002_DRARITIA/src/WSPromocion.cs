/*
 * Data holder for a promotion record with nine string fields, eight nullable byte fields, two
 * nullable dates and one non-nullable timestamp. Each property stores and returns its private
 * field unchanged, with no range, null or order checks. Callers must therefore handle null for the
 * strings, the bytes and the two dates themselves.
 */
using System;
namespace DRARITIA
{
	public class WSPromocion
	{
		private string _Identificador;
		private string _Compania;
		private string _Familia;
		private string _Peso;
		private string _Color;
		private string _TipoProducto;
		private string _TipoPromocion;
		private string _GroupCode;
		private string _Descripcion;
		/// <summary>
		/// Each byte? field holds 0 to 255 or null, so null can mark an absent value apart from 0.
		/// </summary>
		private byte? _PrecioBase;
		private byte? _PrecioMasIVA;
		private byte? _Inventarios;
		private byte? _PagoContado;
		private byte? _DescuentosDelCliente;
		private byte? _TipoCambio;
		private byte? _NoAplicaconotraspromociones;
		private byte? _Pagodeflete;
		/// <summary>
		/// Both validity dates are nullable, so either end can be missing. Nothing here checks that
		/// IniciaVigencia comes before TerminaVigencia.
		/// </summary>
		private DateTime? _IniciaVigencia;
		private DateTime? _TerminaVigencia;
		/// <summary>
		/// Not nullable, so a record that never had it set reads DateTime.MinValue.
		/// </summary>
		private DateTime _LastUpdatedOn;
		
		public string Identificador {
			get { return _Identificador; }
			set {
				_Identificador = value;
			}
		}
		
		public string Compania {
			get { return _Compania; }
			set {
				_Compania = value;
			}
		}
		
		public string Familia {
			get { return _Familia; }
			set {
				_Familia = value;
			}
		}
		
		public string Peso {
			get { return _Peso; }
			set {
				_Peso = value;
			}
		}
		
		public string Color {
			get { return _Color; }
			set {
				_Color = value;
			}
		}
		
		public string TipoProducto {
			get { return _TipoProducto; }
			set {
				_TipoProducto = value;
			}
		}
		
		public string TipoPromocion {
			get { return _TipoPromocion; }
			set {
				_TipoPromocion = value;
			}
		}
		
		public string GroupCode {
			get { return _GroupCode; }
			set {
				_GroupCode = value;
			}
		}
		
		public string Descripcion {
			get { return _Descripcion; }
			set {
				_Descripcion = value;
			}
		}
		
		/// <summary>
		/// The setter keeps the value as given; a null here stays null and is not turned into 0.
		/// </summary>
		public byte? PrecioBase {
			get { return _PrecioBase; }
			set {
				_PrecioBase = value;
			}
		}
		
		public byte? PrecioMasIVA {
			get { return _PrecioMasIVA; }
			set {
				_PrecioMasIVA = value;
			}
		}
		
		public byte? Inventarios {
			get { return _Inventarios; }
			set {
				_Inventarios = value;
			}
		}
		
		public byte? PagoContado {
			get { return _PagoContado; }
			set {
				_PagoContado = value;
			}
		}
		
		public byte? DescuentosDelCliente {
			get { return _DescuentosDelCliente; }
			set {
				_DescuentosDelCliente = value;
			}
		}
		
		public byte? TipoCambio {
			get { return _TipoCambio; }
			set {
				_TipoCambio = value;
			}
		}
		
		public byte? NoAplicaconotraspromociones {
			get { return _NoAplicaconotraspromociones; }
			set {
				_NoAplicaconotraspromociones = value;
			}
		}
		
		public byte? Pagodeflete {
			get { return _Pagodeflete; }
			set {
				_Pagodeflete = value;
			}
		}
		
		public DateTime? IniciaVigencia {
			get { return _IniciaVigencia; }
			set {
				_IniciaVigencia = value;
			}
		}
		
		public DateTime? TerminaVigencia {
			get { return _TerminaVigencia; }
			set {
				_TerminaVigencia = value;
			}
		}
		
		/// <summary>
		/// Unlike the two validity dates, this getter always returns a DateTime and never null.
		/// </summary>
		public DateTime LastUpdatedOn {
			get { return _LastUpdatedOn; }
			set {
				_LastUpdatedOn = value;
			}
		}
	}
}
