using Foundation;
using System.CodeDom.Compiler;
using UIKit;

namespace DRARITIA
{
    [Register("LoginViewController")]
    partial class LoginViewController
    {
        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnEntrar { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UIButton btnTouchId { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UITextField txtPassword { get; set; }

        [Outlet]
        [GeneratedCode("iOS Designer", "1.0")]
        UITextField txtUsuario { get; set; }

        [Action("btnEntrar_TouchUpInside:")]
        [GeneratedCode("iOS Designer", "1.0")]
        partial void btnEntrar_TouchUpInside(UIButton sender);
    }
}
