/*
 * Holds the reader model name that dialogs read and overwrite.
 */
using DS60MUApp.DIALOG;
using System.Runtime.CompilerServices;

namespace DS60MUApp
{
    public static class GlobalVariables
    {
        public static string Global_SelectedModelName = "test";
    }

}
