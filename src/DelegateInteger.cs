/*
 * Declares a callback type that takes one integer value.
 */
namespace CyneNix
{
    public delegate void DelegateInteger(int value);
}
