namespace DRARITIA
{
    /// <summary>
    /// The service's monthly client sales total.
    /// </summary>
    public class GraficaMensualViewModel
    {
        public float VentasActual { get; set; }
    }
}
