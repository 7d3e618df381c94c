/*
 * One market's monthly target, sale and difference as the service returns them. The sync passes
 * these to ModelParser.SaveVentasAnualesMercado.
 */
namespace DRARITIA
{
    public class WSVentasAnualesMercado
    {
        public string MercadoId { get; set; }
        public string MercadoName { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal TotalMeta { get; set; }
        public decimal TotalVenta { get; set; }
        public decimal Diferencia { get; set; }
    }
}
