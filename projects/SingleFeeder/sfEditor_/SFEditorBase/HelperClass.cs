/*
 * Declares an empty class with no members in this namespace.
 */
namespace sfEditor_.SFEditorBase
{
    public class HelperClass
    {
        
    }

    

}
