/*
 * Declares a callback delegate type that takes no arguments and returns nothing.
 */
namespace RobVCTAFWrapper
{
    public delegate void SimpleCallback();
}
