using Foundation;
using System.CodeDom.Compiler;
using UIKit;

namespace DRARITIA
{
    [Register("HomeViewController")]
    partial class HomeViewController
    {
        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnCasos { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnLaborDeVenta { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnReportes { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnSettings { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UILabel txtNombreUsuario { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UILabel txtRole { get; set; }

        [Action("btnCasos_TouchUpInside:")]
        [GeneratedCode("iOS Designer", "1.0")]
        partial void btnCasos_TouchUpInside(UIButton sender);

        [Action("BtnLaborDeVenta_TouchUpInside:")]
        [GeneratedCode("iOS Designer", "1.0")]
        partial void BtnLaborDeVenta_TouchUpInside(UIButton sender);

        [Action("btnReportes_TouchUpInside:")]
        [GeneratedCode("iOS Designer", "1.0")]
        partial void btnReportes_TouchUpInside(UIButton sender);

        [Action("btnSettings_TouchUpInside:")]
        [GeneratedCode("iOS Designer", "1.0")]
        partial void btnSettings_TouchUpInside(UIButton sender);
    }
}
