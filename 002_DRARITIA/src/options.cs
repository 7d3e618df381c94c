/*
 * Two values in order, so descripcion is 0 and resolucion is 1.
 */
namespace DRARITIA
{
    public enum options
    {
        descripcion, resolucion
    }
    
}
