/*
 * Number editor for the data form that shows its value as currency text.
 */
using System;
using TelerikUI;
using Foundation;
namespace DRARITIA
{
	public class CurrencyEditor : TKDataFormNumberEditor
	{
		NSNumberFormatter formatter;
		
		public CurrencyEditor () : base()
		{
		}
		
		/// <summary>
		/// Shows the amount as money.
		/// </summary>
		public override void Update ()
		{
			// C2 uses the current culture's currency symbol with two decimals.
			PropertyValueLabel.Text = Convert.ToDecimal (Value).ToString ("C2");
		}
	}
}
