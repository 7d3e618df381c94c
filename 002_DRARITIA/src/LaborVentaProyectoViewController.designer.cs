using Foundation;
using System.CodeDom.Compiler;

namespace DRARITIA
{
	[Register ("LaborVentaProyectoViewController")]
	partial class LaborVentaProyectoViewController
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
