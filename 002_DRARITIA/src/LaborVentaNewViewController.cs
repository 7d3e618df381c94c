using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Xamarin;
using Newtonsoft.Json;
using CoreLocation;
using SQLite;
using XamDialogs;
using TelerikUI;


namespace DRARITIA
{
	/// <summary>
	/// Esta tiene el root data model con todos los properties
	/// y se mostrará todo en la primera forma.
	/// </summary>
	public class WSLaborVenta
	{
		public int? LaborVentaId { set; get; }
		public DateTime CheckInFecha { set; get; }
		public decimal? CheckInUbicacionLatitud { set; get; }
		public decimal? CheckInUbicacionLongitud { set; get; }

		public int FormaContactoId { set; get; }

		// Info del Cliente
		public int? ClienteId { set; get; }
		public string ClienteNombre { set; get; }
		public int? TipoProspectoId { set; get; }
		public string ClientePuesto { set; get; }
		public string ClienteTelefono { set; get; }
		public string ClienteEmail { set; get; }

		// Info de Producto
		public bool PC_DesarrolloProductFlag { set; get; }
		public bool PC_PedidoFlag { set; get; }
		public bool PC_PrecioFlag { set; get; }
		public bool PC_ExistenciaFlag { set; get; }
		public bool PC_ReclamoFlag { set; get; }
		public bool PC_NAFlag { set; get; }
		public bool TrabajoEnActivoFlag { set; get; }
		public int InventarioRangoSelvinix { set; get; }
		public int InventarioRangoCompetencia { set; get; }

		public int ProyectoTipoId { set; get; }

		public bool CotizadoFlag { set; get; }
		public bool PedidoFlag { set; get; }

		// CheckOut Info
		public decimal? MontoCobrado { set; get; }
		public string Comentarios { set; get; }

		public DateTime? CheckOutFecha { set; get; }
		public decimal? CheckOutUbicacionLatitud { set; get; }
		public decimal? CheckOutUbicacionLongitud { set; get; }

		public int LastUpdatedBy { set; get; }
		public int CreatedBy { set; get; }
		public DateTime LastUpdatedOn { set; get; }
		public DateTime CreatedOn { set; get; }
		public int? LocalId { set; get; }
		public bool DeletedFlag { set; get; }

		public int? ProyectoId { set; get; }

		public int PedidoProyectoId { get; set; }
		public float PedidoMetros { get; set; }
		public int CotizadoProyectoId { get; set; }
		public float CotizadoMetros { get; set; }
	}

	/// <summary>
	/// Version para DB que será serializada a JSON.
	/// </summary>
	public class DBLaborVenta : WSLaborVenta
	{
		[PrimaryKey, AutoIncrement]
		public int LaborVentaLocalId { set; get; }
		public string SyncedStatus { set; get; }
		public DateTime? SyncedOn { set; get; }
		// Dirty (changed here, not yet uploaded) is Synced == 0, the marker the upload and cleanup query.
		[Ignore] public bool Dirty { set { Synced = value ? 0 : 1; } get { return Synced == 0; } }
		public int Synced { set; get; }
		public DateTime UltimaActualizacion { set; get; }
		public string Telerik6ClientName { set; get; }
		public string ResponseFileName { set; get; }
		public string ClienteSelvinixId { set; get; }
		[Ignore] public int Id { get { return LaborVentaLocalId; } }
	}

	/// <summary>
	/// Labor venta new cliente info.
	/// Data model que se utilizará por el TKDataForm para cada fase.
	/// Dependiendo del FormaContacto y el TipoProspecto es como se generarán
	/// las demás fases y simplemente se seguirá llenando el mismo data model.
	/// </summary>
	public class LaborVentaNewClienteInfo : NSObject
	{
		[Export ("FormaContacto")]
		public int FormaContactoId { set; get; }
		[Export ("TipoProspecto")]
		public int TipoProspectoId { set; get; }
		[Export ("Cliente")]
		public string ClienteNombre { set; get; }
		[Export ("Puesto")]
		public string Puesto { set; get; }
		[Export ("Telefono")]
		public string Telefono { set; get; }
		[Export ("Email")]
		public string Email { set; get; }

		[Export ("DesarrolloProducto")]
		public bool DesarrolloProductoFlag { set; get; }
		[Export ("Pedido")]
		public bool PedidoFlag { set; get; }
		[Export ("Precio")]
		public bool PrecioFlag { set; get; }
		[Export ("Existencia")]
		public bool ExistenciaFlag { set; get; }
		[Export ("Reclamo")]
		public bool ReclamoFlag { set; get; }
		[Export ("NA")]
		public bool NAFlag { set; get; }
		[Export ("TrabajoEnActivo")]
		public bool TrabajoEnActivo { set; get; }
		[Export ("InvRollosVellalio")]
		public int InvRollosVellalio { set; get; }
		[Export ("InvRollosCompetencia")]
		public int InvRollosCompetencia { set; get; }
		[Export ("ProductoCotizado")]
		public bool ProductoCotizado { set; get; }
		[Export ("ProductoPedido")]
		public bool ProductoPedido { set; get; }
		[Export ("MontoCobrado")]
		public double MontoCobrado { set; get; } 
		[Export ("Notas")]
		public string Notas { set; get; }
	}

	/// <summary>
	/// Simple obj que servirá para crear nuevo commentario al caso.
	/// </summary>
	public class CasoNewCommentInfo : NSObject
	{
		string pCommentario;
		[Export ("Commentario")]
		public string Commentario { set { pCommentario = value; } get { return pCommentario; } }
	}

	/// <summary>
	/// Labor venta new ViewController.
	/// Esta será la forma en donde el usuario ingresará el CheckIn de una visita.
	/// </summary>
	public partial class LaborVentaNewViewController : TKDataFormViewController
	{
		/// <summary>
		/// Validation data form delegate.
		/// Clase que implementa el IDataFormDelegate para agregar propiedades y
		/// atender los eventos del TKDataForm.
		/// </summary>
		private class ValidationDataFormDelegate : TKDataFormDelegate
		{
			LaborVentaNewViewController owner;
			public ValidationDataFormDelegate (LaborVentaNewViewController owner)
				:base()
			{
				this.owner = owner;
			}

			public override void UpdateEditor (TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
			{
				if (property.Name == "FormaContacto") {
					(editor as TKDataFormSegmentedEditor).Source = owner.formasContacto;
					// Asignar el evento Delegate.SelectionChanged
					(editor as TKDataFormSegmentedEditor).SelectedSegmentChanged += delegate(object sender, EventArgs e) {
						uint selectedIndex = (editor as TKDataFormSegmentedEditor).SelectedSegmentIndex;
						// The segmented index is used directly into formasContacto, so the segment
						// order must match that array, which ViewDidLoad sorts by Descripcion
						// ascending.
						if(owner.formasContacto[selectedIndex].CompareTo("Visita") == 0) {
							// Group 2 is rebuilt on every change instead of being kept, so the
							// general info group always comes first after the options group. The
							// form starts with groups 0, 1 and 2 from ViewDidLoad.
							owner.EntityForm.RemoveGroupAtIndex(2);
							owner.EntityForm.InsertGroup(2, owner.GetGeneralInfoGroup());
							// Only a "Visita" contact shows the product catalog, placed at index 3
							// right after the general info group.
							owner.EntityForm.InsertGroup(3, owner.GetProductCatalogGroup());
							owner.catalogoProductos = true;
							owner.EntityForm.Update();
						} else {
							owner.EntityForm.RemoveGroupAtIndex(2);
							owner.EntityForm.InsertGroup(2, owner.GetGeneralInfoGroup());
							// A non-"Visita" choice drops the product catalog at index 3 when a
							// "Visita" came before.
							if(owner.catalogoProductos)
								owner.EntityForm.RemoveGroupAtIndex(3);
							owner.catalogoProductos = false;
							owner.EntityForm.Update();
						}
					};
				} else if (property.Name == "Telefono") {
					editor.Tapped += delegate(object sender, EventArgs e) {
						// The Telefono property must be shown with a CallEditor, otherwise the
						// cast gives null and the Value access throws. An empty field has no value.
						var telefono = (editor as CallEditor).Value?.ToString();

						// An empty number opens nothing, so a tap on a blank field places no call.
						if (telefono != null && telefono.Length > 0) {
							UIApplication.SharedApplication.OpenUrl (new NSUrl ("tel:" + telefono));
						}
					};
				} else if (property.Name == "TipoProspecto") {
					(editor as TKDataFormSegmentedEditor).Source = owner.tipoProspecto;
					// Asignar el evento Delegate.SelectionChanged
					(editor as TKDataFormSegmentedEditor).SelectedSegmentChanged += delegate(object sender, EventArgs e) {
						uint selectedIndex = (editor as TKDataFormSegmentedEditor).SelectedSegmentIndex;
						// Project groups sit right after the product catalog (index 4), or after
						// the general info group (index 3) when no catalog is shown.
						uint proyectoIndex = owner.catalogoProductos ? 4u : 3u;
						if(owner.tipoProspecto[selectedIndex].CompareTo("Proyecto") == 0) {
							ProyectoType proys = new ProyectoType();

							// Counts only synced, not deleted projects of type 1; any that are
							// created offline are left out of the count.
							int proyectos = proys.
								getAllProyecto().
								Where(y => 
								(
									y.CreatedOnOffline == null && 
									y.DeletedFlag == false &&
									y.ProyectoTipoId == 1
								)).
								ToList().Count;

							// Whatever group sits at that index is replaced, so switching between
							// prospect types never stacks two project groups.
							owner.EntityForm.RemoveGroupAtIndex(proyectoIndex);
							// With no such project on record, the form asks for new project data
							// and turns validation on; otherwise it offers the pedido variant and
							// leaves ShouldValidate as it was.
							if(proyectos == 0) {
								owner.EntityForm.InsertGroup(proyectoIndex, GetProyectoInfo(owner));
								owner.EntityForm.ShouldValidate = true;
							} else {
								owner.EntityForm.InsertGroup(proyectoIndex, GetProyectoInfoPedido(owner));
							}
							owner.EntityForm.Update();
						} else if(owner.tipoProspecto[selectedIndex].CompareTo("Cotizado") == 0) {
							ProyectoType proys = new ProyectoType();

							// Same count as the "Proyecto" branch but for ProyectoTipoId 2.
							int proyectos = proys.
								getAllProyecto().
								Where(y => 
								(
									y.CreatedOnOffline == null && 
									y.DeletedFlag == false &&
									y.ProyectoTipoId == 2
								)).
								ToList().Count;
							
							owner.EntityForm.RemoveGroupAtIndex(proyectoIndex);
							if(proyectos == 0) {
								owner.EntityForm.InsertGroup(proyectoIndex, GetProyectoInfoCotizado(owner));
								owner.EntityForm.ShouldValidate = true;
							} else {
								owner.EntityForm.InsertGroup(proyectoIndex, GetProyectoInfoCotizadoPedido(owner));
							}
							owner.EntityForm.Update();
						} else {
							// Other prospect types have no project group, and validation is turned
							// off for them.
							owner.EntityForm.RemoveGroupAtIndex(proyectoIndex);
							owner.EntityForm.ShouldValidate = false;
							owner.EntityForm.Update();
						}
					};
				} else if (property.Name == "InvRollosVellalio" || property.Name == "InvRollosCompetencia") {
					(editor as TKDataFormPickerEditor).Source = owner.rangosInventario;
				}
			}

			/// <summary>
			/// The button title works as a toggle: "+" opens the pedido project modal and becomes
			/// "-", and "-" drops the stored modal and goes back to "+".
			/// </summary>
			internal void AddProjectPedido (object sender, EventArgs e)
			{
				UIButton button = (UIButton)sender;
				if(button.CurrentTitle.CompareTo("+") == 0) {
					button.SetTitle ("-", UIControlState.Normal);
					// The owner keeps this controller in modalPedido, and setting it to null is
					// how a pedido project is removed.
					owner.modalPedido = new LaborVentaProyectoViewController(owner, "pedido");
					owner.PresentViewController (owner.modalPedido, true, null);
				} else {
					button.SetTitle ("+", UIControlState.Normal);
					owner.modalPedido = null;
				}
			}

			/// <summary>
			/// Same toggle as AddProjectPedido, for the cotizado project kept in modalCotizado.
			/// </summary>
			internal void AddProjectCotizado (object sender, EventArgs e)
			{
				UIButton button = (UIButton)sender;
				if(button.CurrentTitle.CompareTo("+") == 0) {
					button.SetTitle ("-", UIControlState.Normal);
					owner.modalCotizado = new LaborVentaProyectoViewController(owner, "cotizado");
					owner.PresentViewController (owner.modalCotizado, true, null);
				} else {
					button.SetTitle ("+", UIControlState.Normal);
					owner.modalCotizado = null;
				}
			}

			public override void UpdateGroupView (TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex)
			{
			}
		}
		/// <summary>
		/// A custom editor that extends the segmented editor and adds an additional action button.
		/// </summary>
		public class CallEditor : TKDataFormSegmentedEditor
		{
			public UIButton ActionButton { set; get; }

			/// <summary>
			/// Overrides the LayoutSubviews to resize and position the action button.
			/// </summary>
			public override void LayoutSubviews() {
				base.LayoutSubviews();

				// The value label leaves 25 points at the right plus an 8 point inset. For a 300
				// point wide editor the label is 267 wide.
				this.PropertyValueLabel.Frame = new CoreGraphics.CGRect (8,
					0,
					Frame.Width - 25 - 8,
					Frame.Height);

				// A new button is created and added on every layout pass, replacing the one
				// the ActionButton property held.
				this.ActionButton?.RemoveFromSuperview ();
				this.ActionButton = new UIButton (UIButtonType.Custom);
				var buttonImage = UIImage.FromBundle ("Images/llamar.png");
				this.ActionButton.SetImage (buttonImage, UIControlState.Normal);
				// The button is square, as tall as the editor, and placed two heights in from the
				// right edge. For a 300x44 frame it sits at x = 212.
				this.ActionButton.Frame = new CoreGraphics.CGRect (Frame.Width - 2.0f * Frame.Height, 3f, Frame.Height, Frame.Height);
				this.AddSubview (this.ActionButton);
			}
		}

		LaborVentaNewViewController.ValidationDataFormDelegate validationDelegate;
		TKDataFormEntityDataSourceHelper dataSource;
		LaborVentaNewClienteInfo info;

		string[] formasContacto;
		string[] tipoProspecto;
		string[] rangosInventario;

		double latitude;
		double longitude;

		public DBCliente cliente;
		public LaborVentaProyectoViewController modalPedido;
		public LaborVentaProyectoViewController modalCotizado;
		// True while the product catalog group (a "Visita" contact) is in the form.
		bool catalogoProductos;

		CLLocationManager locMan;

		public LaborVentaNewViewController (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Raises the view did load event.
		/// </summary>
		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();

			#region Inicializar Arreglos

			var storyboard = UIStoryboard.FromName ("Main", NSBundle.MainBundle);

			// FormaContactoId 1 is left out of the contact type choices, and the list is sorted by
			// description, which sets the segment order.
			IEnumerable<DBFormaContacto> formaContactobdQuery = 
				from s in App.DatabaseConnection.Table<DBFormaContacto> ()
				where s.DeletedFlag == false && s.Dirty == false && s.FormaContactoId != 1
				orderby s.Descripcion ascending
				select s;
			this.formasContacto = formaContactobdQuery.Select (y => y.Descripcion).ToArray();

			// TipoProspectoId 3 is left out. The "Proyecto" and "Cotizado" handlers match these
			// descriptions by exact text.
			IEnumerable<DBTipoProspecto> tipoProspectoQuery = 
				from s in App.DatabaseConnection.Table<DBTipoProspecto> ()
				where s.DeletedFlag == false && s.Dirty == false && s.TipoProspectoId != 3
				orderby s.Descripcion ascending
				select s;
			this.tipoProspecto = tipoProspectoQuery.Select (y => y.Descripcion).ToArray();

			// The inventory ranges have no orderby, so their order is the order the table returns.
			IEnumerable<DBRangoInventario> rangoInventariobdQuery = 
				from s in App.DatabaseConnection.Table<DBRangoInventario> ()
				where s.DeletedFlag == false && s.Dirty == false
				select s;
			this.rangosInventario = rangoInventariobdQuery.Select (y => y.Descripcion).ToArray();

			#endregion

			#region Escuchar Location Changed

			locMan = new CLLocationManager ();
			// Only the first location in each update is kept. Latitude and longitude stay 0 until
			// an update arrives.
			locMan.LocationsUpdated += (object sender, CLLocationsUpdatedEventArgs e) => {
			    latitude = e.Locations[0].Coordinate.Latitude;
				longitude = e.Locations[0].Coordinate.Longitude;
			};

            // Updates start only after the status changes to Authorized.
            locMan.AuthorizationChanged += (object sender, CLAuthorizationChangedEventArgs e) => {
                if (e.Status == CLAuthorizationStatus.Authorized)
                    locMan.StartUpdatingLocation();
            };
            locMan.RequestAlwaysAuthorization ();

			#endregion

			#region Inicializacion de la forma

			this.info = new LaborVentaNewClienteInfo();
			// The form edits info through this helper, so the segment and field values are written
			// into the same LaborVentaNewClienteInfo object.
			this.dataSource = new TKDataFormEntityDataSourceHelper(info);
			this.dataSource.EditorClass (typeof (TKDataFormSegmentedEditor), "FormaContacto");
			this.dataSource.EditorClass (typeof (TKDataFormSegmentedEditor), "TipoProspecto");
			this.dataSource.EditorClass (typeof (CallEditor), "Telefono");
			this.dataSource.EditorClass (typeof (TKDataFormPickerEditor), "InvRollosVellalio");
			this.dataSource.EditorClass (typeof (TKDataFormPickerEditor), "InvRollosCompetencia");
			this.dataSource.EditorClass (typeof (CurrencyEditor), "MontoCobrado");

			this.EntityForm.Style = new TKDataFormStyle ();
			this.EntityForm.Style.BackgroundColor = Util.GetColorFromHexa(GlobalSettings.CatalogoHexaWhite);
			this.EntityForm.Style.AnchorPointHorizontal = 0.0f;
			this.EntityForm.GroupPositionOffset = new CoreGraphics.CGSize (0, 120);
			this.EntityForm.PropertyTextVerticalGap = 10f;
			this.EntityForm.PropertyValueVerticalGap = 4f;
			this.EntityForm.PropertyTextLeftGap = 2f;

			this.validationDelegate = new ValidationDataFormDelegate(this);
			// The delegate must be set before the groups are inserted so that UpdateEditor hooks
			// the segment and phone handlers as the editors are created.
			this.EntityForm.SetDelegate (this.validationDelegate, true);

			// The index layout is 0 empty, 1 options, 2 general info, 3 product catalog for
			// Visita, 4 project (3 without the catalog). The handlers in
			// ValidationDataFormDelegate depend on these positions.
			this.EntityForm.InsertGroup (0, this.GetEmptyGroup ());
			this.EntityForm.InsertGroup (1, this.GetOptionsGroup ());
			this.EntityForm.InsertGroup (2, this.GetGeneralInfoGroup ());

			// The entity provider is set last, after the groups that it feeds are in place.
			this.EntityForm.EntityProvider = dataSource;

			var btnGuardar = new UIButton (UIButtonType.System);
			btnGuardar.SetTitle ("Guardar", UIControlState.Normal);
			btnGuardar.TouchUpInside += Guardar;
			this.View.AddSubview (btnGuardar);

			#endregion
		}

		public override void ViewDidAppear (bool animated)
		{
			base.ViewDidAppear (animated);

			Insights.Track("Screen", new Dictionary<string, string> {
				{ "Name", "SalesLaborNew" }
			});

			// Location updates stopped when the screen went away start again once authorized.
			if (CLLocationManager.Status == CLAuthorizationStatus.Authorized)
				locMan.StartUpdatingLocation ();
		}

		public override void ViewDidDisappear (bool animated)
		{
			base.ViewDidDisappear (animated);
			locMan.StopUpdatingLocation ();
		}

		/// <summary>
		/// The form the groups are inserted into.
		/// </summary>
		public TKDataForm EntityForm {
			get { return DataFormView; }
		}

		TKDataFormGroup GetEmptyGroup ()
		{
			return new TKDataFormGroup ("");
		}

		TKDataFormGroup GetOptionsGroup ()
		{
			return new TKDataFormGroup ("Opciones", "FormaContacto", "TipoProspecto");
		}

		TKDataFormGroup GetGeneralInfoGroup ()
		{
			return new TKDataFormGroup ("Información general", "Cliente", "Puesto", "Telefono", "Email");
		}

		TKDataFormGroup GetProductCatalogGroup ()
		{
			return new TKDataFormGroup ("Catálogo de productos", "DesarrolloProducto", "Pedido", "Precio", "Existencia", "Reclamo", "NA", "TrabajoEnActivo", "InvRollosVellalio", "InvRollosCompetencia");
		}

		/// <summary>
		/// New project (none of its type stored yet): its data only.
		/// </summary>
		static TKDataFormGroup GetProyectoInfo (LaborVentaNewViewController owner)
		{
			return new TKDataFormGroup ("Proyecto nuevo", "ProductoPedido", "MontoCobrado", "Notas");
		}

		/// <summary>
		/// Stored projects: the header's "+" opens the picker of the project for the order.
		/// </summary>
		static TKDataFormGroup GetProyectoInfoPedido (LaborVentaNewViewController owner)
		{
			return WithAddButton (new TKDataFormGroup ("Proyecto", "ProductoPedido", "MontoCobrado", "Notas"), owner.validationDelegate.AddProjectPedido);
		}

		static TKDataFormGroup GetProyectoInfoCotizado (LaborVentaNewViewController owner)
		{
			return new TKDataFormGroup ("Cotizado nuevo", "ProductoCotizado", "MontoCobrado", "Notas");
		}

		static TKDataFormGroup GetProyectoInfoCotizadoPedido (LaborVentaNewViewController owner)
		{
			return WithAddButton (new TKDataFormGroup ("Cotizado", "ProductoCotizado", "MontoCobrado", "Notas"), owner.validationDelegate.AddProjectCotizado);
		}

		static TKDataFormGroup WithAddButton (TKDataFormGroup group, EventHandler add)
		{
			group.GroupView.HeaderButton = new UIButton (UIButtonType.ContactAdd);
			group.GroupView.HeaderButton.SetTitle ("+", UIControlState.Normal);
			group.GroupView.HeaderButton.TouchUpInside += add;
			return group;
		}

		static int CatalogoId<T> (string descripcion) where T : WSBasicCatalog, new()
		{
			return App.DatabaseConnection.Table<T> ().ToList ().First (c => c.Descripcion == descripcion).Id;
		}

		/// <summary>
		/// Keeps the visit as filled in, with the chosen projects, to be uploaded with the labours.
		/// </summary>
		void Guardar (object sender, EventArgs e)
		{
			this.dataSource.CommitProperties ();
			var usuario = App.InMemorySettings ["loggedUser"] as User;
			var tipo = tipoProspecto [info.TipoProspectoId];
			var visita = new DBLaborVenta {
				CheckInFecha = DateTime.Now,
				CheckInUbicacionLatitud = (decimal) latitude,
				CheckInUbicacionLongitud = (decimal) longitude,
				FormaContactoId = CatalogoId<DBFormaContacto> (formasContacto [info.FormaContactoId]),
				TipoProspectoId = CatalogoId<DBTipoProspecto> (tipo),
				ClienteNombre = info.ClienteNombre,
				ClientePuesto = info.Puesto,
				ClienteTelefono = info.Telefono,
				ClienteEmail = info.Email,
				PC_DesarrolloProductFlag = info.DesarrolloProductoFlag,
				PC_PedidoFlag = info.PedidoFlag,
				PC_PrecioFlag = info.PrecioFlag,
				PC_ExistenciaFlag = info.ExistenciaFlag,
				PC_ReclamoFlag = info.ReclamoFlag,
				PC_NAFlag = info.NAFlag,
				TrabajoEnActivoFlag = info.TrabajoEnActivo,
				InventarioRangoSelvinix = CatalogoId<DBRangoInventario> (rangosInventario [info.InvRollosVellalio]),
				InventarioRangoCompetencia = CatalogoId<DBRangoInventario> (rangosInventario [info.InvRollosCompetencia]),
				ProyectoTipoId = tipo == "Proyecto" ? 1 : tipo == "Cotizado" ? 2 : 0,
				CotizadoFlag = info.ProductoCotizado,
				PedidoFlag = info.ProductoPedido,
				MontoCobrado = (decimal) info.MontoCobrado,
				Comentarios = info.Notas,
				PedidoProyectoId = modalPedido?.info.ProyectoId ?? 0,
				PedidoMetros = modalPedido?.info.Metros ?? 0,
				CotizadoProyectoId = modalCotizado?.info.ProyectoId ?? 0,
				CotizadoMetros = modalCotizado?.info.Metros ?? 0,
				CreatedBy = usuario.PersonId,
				LastUpdatedBy = usuario.PersonId,
				CreatedOn = DateTime.Now,
				LastUpdatedOn = DateTime.Now
			};
			DataSync.dbhelper.AddDBLaborVentas (visita);

			var alert = UIAlertController.Create ("Visita guardada", "", UIAlertControllerStyle.Alert);
			alert.AddAction (UIAlertAction.Create ("Ok", UIAlertActionStyle.Default, null));
			PresentViewController (alert, true, null);
		}
	}

	/// <summary>
	/// The visit check-in form under the name the home menu opens it by.
	/// </summary>
	[Register ("ASCapturaVisitaViewController")]
	public class ASCapturaVisitaViewController : LaborVentaNewViewController
	{
		public ASCapturaVisitaViewController (IntPtr handle) : base (handle)
		{
		}
	}

	/// <summary>
	/// Custom Email Validator
	/// Muestra mensaje de error si el email está vacío o con mal formato.
	/// </summary>
	public class EmailValidator : TKDataFormValidator
	{
		bool emptyField = false;
		bool incorrectFormat = false;

		public EmailValidator () : base()
		{}

		/// <summary>
		/// The message follows from the emptyField and incorrectFormat flags, and an empty field is
		/// reported before a bad format.
		/// </summary>
		public override string ValidationMessage {
			get { 
				if (emptyField) {
					return "Ingresa el email del cliente.";
				} else if (incorrectFormat) {
					return "Ingresa el email en el formato correcto.";
				} else {
					return "El email es incorrecto.";
				}
			}
		}
	}

	/// <summary>
	/// Custom Required Field Validator
	/// Muestra mensaje de error si el campo está vacío.
	/// </summary>
	public class RequiredFieldValidator : TKDataFormValidator
	{
		bool emptyField = false;

		public RequiredFieldValidator() : base ()
		{}

		public override string ValidationMessage {
			get { 
				return "Campo obligatorio.";
			}
		}
	}

	/// <summary>
	/// Custom Number Validator
	/// Muestra mensaje de error si el dato no es en formato
	/// correcto.
	/// </summary>
	public class NumberValidator : TKDataFormValidator
	{
		bool incorrectFormat = false;

		public NumberValidator() : base()
		{}

		/// <summary>
		/// incorrectFormat is never set in this class, so as written it returns the generic
		/// message.
		/// </summary>
		public override string ValidationMessage {
			get { 
				if (incorrectFormat) {
					return "Formato incorrecto, ingresa los digitos del telefono.";
				} else {
					return "El dato es incorrecto.";
				}
			}
		}
	}
}
