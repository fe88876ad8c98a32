/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace CyneNix
{
    public delegate void DelegateNoParameters();
}
