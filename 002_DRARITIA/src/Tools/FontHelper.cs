/*
 * Declares FontHelper, a class with no members, fields or behavior.
 */
namespace DRARITIA.Tools
{
    public class FontHelper
    {
    }
}
