/*
 * Fills one row of the yearly sales table from a market, region, vendor or customer record, and
 * each table source in VentasViewController calls the overload that matches its list. The first
 * three overloads show name, target and sales and color the sales by whether the target was
 * reached, while the customer overload has no target to compare.
 */
using System;
using Foundation;
using UIKit;

namespace DRARITIA
{
    partial class VentasReportViewCell : UITableViewCell
    {
        public VentasReportViewCell(IntPtr handle) : base(handle)
        {
        }

        public void UpdateData(DBVentasAnualesMercado data)
        {
            lblMainItem.Text = data.Nombre;
            // "C0" formats the value as currency in the current culture with no decimal places.
            lblMeta.Text = data.Meta.ToString("C0");
            lblVenta.Text = data.Venta.ToString("C0");
            // Reaching the target exactly counts as met, so Venta 500 with Meta 500 shows green
            // and Venta 499 shows red.
            if (data.Venta >= data.Meta)
            {
                lblVenta.TextColor = Utilities.brightGreenColor;
            }
            else
            {
                lblVenta.TextColor = UIColor.Red;
            }
        }

        public void UpdateData(DBVentasAnualesRegion data)
        {
            lblMainItem.Text = data.Nombre;
            lblMeta.Text = data.Meta.ToString("C0");
            lblVenta.Text = data.Venta.ToString("C0");
            if (data.Venta >= data.Meta)
            {
                lblVenta.TextColor = Utilities.brightGreenColor;
            }
            else
            {
                lblVenta.TextColor = UIColor.Red;
            }
        }

        public void UpdateData(DBVentasAnualesVendedor data)
        {
            lblMainItem.Text = data.Nombre;
            lblMeta.Text = data.Meta.ToString("C0");
            lblVenta.Text = data.Venta.ToString("C0");
            if (data.Venta >= data.Meta)
            {
                lblVenta.TextColor = Utilities.brightGreenColor;
            }
            else
            {
                lblVenta.TextColor = UIColor.Red;
            }
        }

        public void UpdateData(DBVentasAnualesCliente data)
        {
            lblMainItem.Text = data.Nombre;
            // Customer rows leave the target blank, and their sales text stays white whatever its
            // value.
            lblMeta.Text = "";
            lblVenta.Text = data.Venta.ToString("C0");
            lblVenta.TextColor = UIColor.White;
        }
    }
}
