/*
 * Displays one CarteraDetailItem in a storyboard table cell: a description label, and a value
 * label colored by the item.
 */
using System;
using Foundation;
using UIKit;

using DRARITIA.Business;
using DRARITIA.Entity;

namespace DRARITIA
{
	[Register("CarteraDetailViewCell")]
	class CarteraDetailViewCell : UITableViewCell
	{
		public CarteraDetailViewCell(IntPtr handle) : base(handle)
		{
		}

		#region Methods

		/// <summary>
		/// Sets all three label properties on each call, so no earlier item's text or color
		/// remains.
		/// </summary>
		public void UpdateData(CarteraDetailItem item)
		{
			lblDescription.Text = item.ItemDescription;
			lblValue.Text = item.ItemValue;
			lblValue.TextColor = item.ItemValueColor;
		}

		#endregion

		[Outlet]
		UILabel lblDescription { get; set; }

		[Outlet]
		UILabel lblValue { get; set; }

		void ReleaseDesignerOutlets()
		{
		}
	}
}
