/*
 * Test-only stand-in for WPF's WindowsBase, which is not on Linux. MeltaTor.Utils names
 * DependencyObject in generic constraints, and the runtime loads those when Utils itself loads, so
 * the tests carry this one empty type to run Utils' helpers that need no window.
 */
namespace System.Windows
{
    public class DependencyObject
    {
    }
}
