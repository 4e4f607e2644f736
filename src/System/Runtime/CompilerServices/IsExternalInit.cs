/*
 * Declaring this type in System.Runtime.CompilerServices lets init accessors and records compile
 * on runtimes whose base library lacks it.
 */
namespace System.Runtime.CompilerServices
{
    public class IsExternalInit
    {
    }
}
