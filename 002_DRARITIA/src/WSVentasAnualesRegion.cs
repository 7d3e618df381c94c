/*
 * One region's monthly target, sale and difference as the service sends them. The sync requests
 * these rows one market at a time, and each carries its MercadoId.
 */
namespace DRARITIA
{
    public class WSVentasAnualesRegion
    {
        public string MercadoId { get; set;}
        public string RegionId { get; set; }
        public string RegionName { get; set; }
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal TotalMeta { get; set; }
        public decimal TotalVenta { get; set; }
        public decimal Diferencia { get; set; }
    }
}
