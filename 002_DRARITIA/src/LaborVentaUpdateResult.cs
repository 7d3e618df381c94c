/*
 * Per-labor result of the UpdateLaboresVenta call, filled from reply JSON.
 */
namespace DRARITIA
{
    public class LaborVentaUpdateResult
    {
        public int? LaborVentaLocalId;
        public int LaborVentaId;
        public bool UpdatedOK;
        public string SyncType;
    }
}
