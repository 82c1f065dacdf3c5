/*
 * Registers the code-page encoding provider once, when the test assembly loads, before any test
 * runs.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace DS60MUApp.Tests
{
    internal static class TestSetup
    {
        // プログラムの App と同じく Shift-JIS を使えるようにする
        [ModuleInitializer]
        internal static void RegisterCodePages()
        {
            // Without this, asking .NET Core or later for a code-page encoding by name or number
            // throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }
}
