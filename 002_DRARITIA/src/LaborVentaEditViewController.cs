using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using TelerikUI;
using Foundation;
using ObjCRuntime;

using CoreGraphics;
using CoreLocation;
using DRARITIA.Tools;

namespace DRARITIA
{
	/// <summary>
	/// Edit form for one DBLaborVenta visit record, shown through a Telerik data form.
	/// </summary>
	public class LaborVentaEditViewController : TKDataFormViewController
	{
		ValidationDataFormDelegate validationDelegate;

		/**
		 * An instance of the data source to use in the data form
		 */
		TKDataFormEntityDataSourceHelper dataSource;

		/**
		 * An instance of the data model that is going to be presented using the data form
		 */
		DBLaborVenta data;

		LaborVentaNewClienteInfo info;

		List<DBFormaContacto> formasContacto;
		List<DBTipoProspecto> tipoProspecto;
		List<DBRangoInventario> rangosInventario;
		CLLocationManager locMan;
		double latitude, longitude;

		public LaborVentaProyectoViewController modalPedido;
		public LaborVentaProyectoViewController modalCotizado;

		List<DBProyecto> proyectos;

		/// <summary>
		/// The new-client info is fetched from WebClient while the controller is being built, so
		/// this constructor waits on that call.
		/// </summary>
		public LaborVentaEditViewController(DBLaborVenta data)
			: base()
		{
			this.data = data;

			this.info = WebClient.LaborVentaNewClienteInfo();

			this.locMan = new CLLocationManager();
		}

		class ValidationDataFormDelegate : TKDataFormDelegate
		{
			LaborVentaEditViewController owner;

			public ValidationDataFormDelegate(LaborVentaEditViewController owner)
			{
				this.owner = owner;
			}

			public override void UpdateEditor(TKDataForm dataForm, TKDataFormEditor editor, TKEntityProperty property)
			{
			}

			void AddProjectPedido(object sender, EventArgs e)
			{
			}

			void AddProjectCotizado(object sender, EventArgs e)
			{
			}

			public override void UpdateGroupView(TKDataForm dataForm, TKEntityPropertyGroupView groupView, uint groupIndex)
			{
			}
		}

		public class CallEditor : TKDataFormSegmentedEditor
		{
			private UIButton btnLlamar;
			public UIButton ActionButton
			{
				set {
					btnLlamar = value;
				}
			}

			public CallEditor() : base()
			{
			}
		}

		public override void ViewDidLoad()
		{
			base.ViewDidLoad();
		}

		public override void ViewDidDisappear(bool animated)
		{
			base.ViewDidDisappear(animated);
		}

		public override void ViewDidAppear(bool animated)
		{
			base.ViewDidAppear(animated);
		}

		private void SincronizarTapped(object sender, EventArgs e)
		{
			// Connectivity is checked again here, not passed in, so the answer reflects the state
			// at the moment of the tap.
			var conectado = Reachability.InternetConnectionStatus() != NetworkStatus.NotReachable;
			UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false;
			if (conectado) {
				Sincronizar(sender, e);
			} else {
				// When offline, only location updates start; no data is sent or fetched.
				locMan.StartUpdatingLocation();
			}
		}

		private void Sincronizar(object sender, EventArgs e)
		{
			// The check is repeated because this method can also be called on its own, not only
			// from SincronizarTapped.
			var conectado = Reachability.InternetConnectionStatus() != NetworkStatus.NotReachable;
			UIApplication.SharedApplication.NetworkActivityIndicatorVisible = false;
			if (conectado) {
				SincronizarEnSegundoPlano(null, null);
			} else {
				locMan.StartUpdatingLocation();
			}
		}

		/// <summary>
		/// ObtenerNotificaciones runs as the first delegate and the photo sync as the second, both through
		/// InvokeInBackgroundHelper.
		/// </summary>
		private void SincronizarEnSegundoPlano(object sender, EventArgs args)
		{
			new InvokeInBackgroundHelper(this).Invoke((d1,d2) => {
				ObtenerNotificaciones(null, null);
			}, (d1,d2) => {
				// Ids of the client's latest photos on the server.
				var enServicio = Util.ParseJsonArray<LaborVentaFotoInfo>(WebClient.LaborVentaUltimaFoto(Util.EscapeForPath(data.ClienteSelvinixId))).Select(f => f.SelvinixId).ToList();
				// An empty server list skips the local comparison, so no local photos are removed
				// in that case.
				if (enServicio.Count > 0) {
					// A null ClienteId is read as 0 both here and in IntentaEnviarFotos.
					var locales = DBHelper.ListaFotos(data.ClienteId ?? 0).Select(k => k.SelvinixId).ToList();
					// Server ids with no local copy go in soloServicio; ids present on both sides go in enAmbos.
					// Both lists go to EliminaFotos. For example, server {1,2,3} and local {2,4}
					// give soloServicio = {1,3} and enAmbos = {2}.
					var soloServicio = enServicio.Except(locales).ToList();
					var enAmbos = enServicio.Intersect(locales).ToList();
					DBHelper.EliminaFotos(soloServicio, enAmbos);
				}

				// no pasamos nuevo cliente aqui porque primero tiene que registarse el cliente antes de tomar foto (si no la foto no existiria)
				WebServices.IntentaEnviarFotos(data.ClienteId ?? 0);
			});
		}

		private void ObtenerNotificaciones(object sender, EventArgs args)
		{
			// The notifications are converted, but the result is not kept.
			Util.ParseJsonArray<WSNotificacion>(WebServices.ObtenerNotificaciones());
		}

		private void LocationsUpdated(object sender, CLLocationsUpdatedEventArgs e)
		{
		}
	}
}
