/*
 * Per-case result of the UpdateCasos call, filled from the reply JSON.
 */
namespace DRARITIA
{
    public class CasoUpdateResult
    {
        public int? CaseLocalId;
        public int CaseNum;
        public bool UpdatedOK;
        public string SyncType;
    }
}
