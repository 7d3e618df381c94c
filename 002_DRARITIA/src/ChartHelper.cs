/*
 * Keeps three shared chart palettes as static fields and shows the app's alert dialogs. Each
 * palette stays null until its Set method runs, so a chart must call that method before reading
 * the field. SetLinePalette and SetPalette2 both assign linePalette, so whichever runs last
 * decides whether it holds five colors or two. MostrarError sends the exception to Insights with
 * the place, process and date, then shows a generic alert. The other two alerts only show a fixed
 * message with one Ok button.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using SQLite;
using UIKit;
using MonoTouch.Dialog;
using Xamarin;
using TelerikUI;

namespace DRARITIA
{
	public class ChartHelper
	{
		public ChartHelper()
		{
		}

		/// <summary>
		/// Each Set method builds a new palette object and assigns it. A chart that already read
		/// the old reference keeps the old palette.
		/// </summary>
		public static TKChartPalette palette = null;
		public static TKChartPalette linePalette = null;
		public static TKChartPalette stackedPalette = null;

		/// <summary>
		/// place and issue are reported under the keys lugar and proceso. The date is sent under
		/// fecha as a short date string in the current culture's format.
		/// </summary>
		public static void MostrarError(Exception ex, string place, string issue)
		{
			Insights.Report(ex, new Dictionary<string, string> { 
				{ "lugar", place },
				{ "proceso", issue },
				{ "fecha", DateTime.Now.ToShortDateString() }
			});

			// The alert shows one fixed message whatever the exception was, so the details go only
			// into the report.
			UIAlertView UnableToConnect = new UIAlertView();
			UnableToConnect.Title = "";
			UnableToConnect.AddButton("Ok");
			UnableToConnect.Message = "No se logro concluir la operación. Favor de contactar al administrador.";
			UnableToConnect.Show();
		}

		public static void LoginInvalido(string userId, string password)
		{
			UIAlertView loginInvalido = new UIAlertView();
			loginInvalido.Title = "";
			loginInvalido.AddButton("Ok");
			loginInvalido.Message = "El usuario y/o la contraseña no son correctos, favor de verificar en SIPLAP.";
			loginInvalido.Show();
		}

		/// <summary>
		/// Shows a fixed prompt to check Internet access. It performs no network check itself.
		/// </summary>
		public static void UnableToConnectAlert()
		{
			UIAlertView UnableToConnectAlert = new UIAlertView();
			UnableToConnectAlert.Title = "";
			UnableToConnectAlert.AddButton("Ok");
			UnableToConnectAlert.Message = "Verifique que posea acceso a Internet para poder actualizar el estatus.";
			UnableToConnectAlert.Show();
		}

		/// <summary>
		/// Builds a new five-item palette and assigns it to linePalette. Each item has its own fill
		/// color and a separate stroke color.
		/// </summary>
		public static void SetLinePalette()
		{
			linePalette = new TKChartPalette();

			TKChartPaletteItem style1 = new TKChartPaletteItem();
			style1.Fill = new TKSolidFill(UIColor.FromRGB(0, 247, 255));
			style1.Stroke = new TKStroke(UIColor.FromRGB(11, 170, 214));

			TKChartPaletteItem style2 = new TKChartPaletteItem();
			style2.Fill = new TKSolidFill(UIColor.FromRGB(90, 214, 0));
			style2.Stroke = new TKStroke(UIColor.FromRGB(196, 231, 52));

			TKChartPaletteItem style3 = new TKChartPaletteItem();
			style3.Fill = new TKSolidFill(UIColor.FromRGB(255, 183, 0));
			style3.Stroke = new TKStroke(UIColor.FromRGB(255, 156, 0));

			TKChartPaletteItem style4 = new TKChartPaletteItem();
			style4.Fill = new TKSolidFill(UIColor.FromRGB(255, 64, 0));
			style4.Stroke = new TKStroke(UIColor.FromRGB(255, 94, 26));

			TKChartPaletteItem style5 = new TKChartPaletteItem();
			style5.Fill = new TKSolidFill(UIColor.FromRGB(255, 0, 149));
			style5.Stroke = new TKStroke(UIColor.FromRGB(255, 0, 119));

			// Items are added in the order style1 to style5, which sets the order of the palette's
			// entries.
			linePalette.AddPaletteItem(style1);
			linePalette.AddPaletteItem(style2);
			linePalette.AddPaletteItem(style3);
			linePalette.AddPaletteItem(style4);
			linePalette.AddPaletteItem(style5);
		}

		public static void SetPaletteStack()
		{
			stackedPalette = new TKChartPalette();

			TKChartPaletteItem style = new TKChartPaletteItem();

			style.Fill = new TKSolidFill(UIColor.FromRGB(0, 247, 255));
			style.Stroke = new TKStroke(UIColor.FromRGB(11, 170, 214));
			stackedPalette.AddPaletteItem(style);

			// A new item is created because the first one was already added. Reusing that object
			// would mean editing it rather than making a second entry.
			style = new TKChartPaletteItem();
			style.Fill = new TKSolidFill(UIColor.FromRGB(90, 214, 0));
			style.Stroke = new TKStroke(UIColor.FromRGB(196, 231, 52));
			stackedPalette.AddPaletteItem(style);
		}

		/// <summary>
		/// Uses the same two colors as the first two items of SetLinePalette but adds them in
		/// reverse order. It overwrites linePalette rather than a field of its own.
		/// </summary>
		public static void SetPalette2()
		{
			linePalette = new TKChartPalette();

			TKChartPaletteItem style1 = new TKChartPaletteItem();
			style1.Fill = new TKSolidFill(UIColor.FromRGB(0, 247, 255));
			style1.Stroke = new TKStroke(UIColor.FromRGB(11, 170, 214));

			TKChartPaletteItem style2 = new TKChartPaletteItem();
			style2.Fill = new TKSolidFill(UIColor.FromRGB(90, 214, 0));
			style2.Stroke = new TKStroke(UIColor.FromRGB(196, 231, 52));

			linePalette.AddPaletteItem(style2);
			linePalette.AddPaletteItem(style1);
		}

		/// <summary>
		/// Fills the palette field with six items whose fill and stroke share one color each.
		/// </summary>
		public static void SetPalette1()
		{
			palette = new TKChartPalette();

			TKChartPaletteItem style1 = new TKChartPaletteItem();
			style1.Fill = new TKSolidFill(UIColor.FromRGB(143, 147, 230));
			style1.Stroke = new TKStroke(UIColor.FromRGB(143, 147, 230));

			TKChartPaletteItem style2 = new TKChartPaletteItem();
			style2.Fill = new TKSolidFill(UIColor.FromRGB(230, 143, 160));
			style2.Stroke = new TKStroke(UIColor.FromRGB(230, 143, 160));

			TKChartPaletteItem style3 = new TKChartPaletteItem();
			style3.Fill = new TKSolidFill(UIColor.FromRGB(230, 206, 143));
			style3.Stroke = new TKStroke(UIColor.FromRGB(230, 206, 143));

			TKChartPaletteItem style4 = new TKChartPaletteItem();
			style4.Fill = new TKSolidFill(UIColor.FromRGB(143, 221, 230));
			style4.Stroke = new TKStroke(UIColor.FromRGB(143, 221, 230));

			TKChartPaletteItem style5 = new TKChartPaletteItem();
			style5.Fill = new TKSolidFill(UIColor.FromRGB(168, 143, 230));
			style5.Stroke = new TKStroke(UIColor.FromRGB(168, 143, 230));

			TKChartPaletteItem style6 = new TKChartPaletteItem();
			style6.Fill = new TKSolidFill(UIColor.FromRGB(143, 230, 153));
			style6.Stroke = new TKStroke(UIColor.FromRGB(143, 230, 153));

			palette.AddPaletteItem(style1);
			palette.AddPaletteItem(style2);
			palette.AddPaletteItem(style3);
			palette.AddPaletteItem(style4);
			palette.AddPaletteItem(style5);
			palette.AddPaletteItem(style6);
		}
	}
}
