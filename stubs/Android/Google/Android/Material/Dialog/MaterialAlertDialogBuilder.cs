// Stand-in for Material Components: MaterialAlertDialogBuilder, an AppCompat alert builder.
using Android.Content;

namespace Google.Android.Material.Dialog
{
    public class MaterialAlertDialogBuilder : AndroidX.AppCompat.App.AlertDialog.Builder
    {
        public MaterialAlertDialogBuilder(Context context) : base(context) { }
    }
}
