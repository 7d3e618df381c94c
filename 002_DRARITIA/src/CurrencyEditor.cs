using TelerikUI;
using Foundation;
namespace DRARITIA
{
	/// <summary>
	/// Number editor for the data form that holds an NSNumberFormatter field.
	/// </summary>
	public class CurrencyEditor : TKDataFormNumberEditor
	{
		NSNumberFormatter formatter;
		
		public CurrencyEditor () : base()
		{
		}
		
		public override void Update ()
		{
		}
	}
}
