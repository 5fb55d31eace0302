/*
 * Declares UIList closed over object, adding no members of its own.
 */
namespace GARVINOR.Plugins.UI
{
    public class TestUIList : UIList<object>
    {
    }
}
