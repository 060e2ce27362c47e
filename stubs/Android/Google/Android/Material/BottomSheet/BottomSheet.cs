// Stand-in for Material Components: bottom sheets. A BottomSheetDialog is a "sheet" layer whose content sits in a
// container with the id design_bottom_sheet; its BottomSheetBehavior keeps the state the app sets.
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetBehavior : Java.Lang.Object
    {
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int StateHalfExpanded = 6;

        private static readonly ConditionalWeakTable<View, BottomSheetBehavior> Attached = new();

        public int State { get; set; } = StateCollapsed;

        public bool SkipCollapsed { get; set; }

        public bool Hideable { get; set; }

        public bool Draggable { get; set; } = true;

        /// <summary>
        /// Any view gets its own behavior here, created on the first call and kept for that view.
        /// The Material library throws unless the view's layout params hold a BottomSheetBehavior
        /// under a CoordinatorLayout.
        /// </summary>
        public static BottomSheetBehavior From(Java.Lang.Object view) =>
            view is View v ? Attached.GetValue(v, _ => new BottomSheetBehavior()) : throw new Java.Lang.IllegalArgumentException("The view is not a child of CoordinatorLayout", null);
    }

    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        private readonly ViewGroup sheet;

        public BottomSheetDialog(Context context) : this(context, 0) { }

        public BottomSheetDialog(Context context, int theme) : base(context, theme)
        {
            Layer.Kind = "sheet";
            sheet = new ViewGroup(context) { Id = StandIn.ResourceIds.IdOf("Id", "design_bottom_sheet") };
            base.SetContentView(sheet);
        }

        public BottomSheetBehavior Behavior => BottomSheetBehavior.From(sheet);

        public override void SetContentView(View view)
        {
            while (sheet.ChildCount > 0)
            {
                sheet.RemoveView(sheet.GetChildAt(0));
            }
            sheet.AddView(view);
        }
    }

    public class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public BottomSheetDialogFragment() { }

        public BottomSheetDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override global::Android.App.Dialog OnCreateDialog(global::Android.OS.Bundle savedInstanceState) => new BottomSheetDialog(RequireContext(), Theme);
    }
}
