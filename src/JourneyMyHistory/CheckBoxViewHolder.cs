/*
 * Backs one row in a RecyclerView list that has a styled label and a checkbox. Each change to the
 * checkbox is passed to the callback given by the adapter, along with the row's binding position
 * and the new checked state.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.JourneyMyHistory;
public class CheckBoxViewHolder : RecyclerView.ViewHolder
{
    public TextviewPrimary CheckBoxText { get; set; }
    public CheckBox CheckBox { get; set; }

    /// <summary>
    /// Supplied by the adapter and invoked as (position, isChecked); if it is null, check changes
    /// are simply not reported.
    /// </summary>
    private Action<int, bool> checkBoxChecked;

    public LinearLayout ll_checkbox_row;

    public CheckBoxViewHolder(View view, Action<int, bool> checkBoxChecked) : base(view)
    {
        this.checkBoxChecked = checkBoxChecked;

        CheckBoxText = view.FindViewById<TextviewPrimary>(Resource.Id.checkbox_text);
        FontHelper.SetStyle(view.Context, CheckBoxText, string.Empty, FontSizeType.SecondaryBig, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
        CheckBox = view.FindViewById<CheckBox>(Resource.Id.checkBoxViewHolder);
        // CheckedChange fires whenever the checked state changes, including when code sets
        // Checked, so the callback also runs for state that is set while binding.
        CheckBox.CheckedChange += CheckBox_CheckedChange;
        ll_checkbox_row = view.FindViewById<LinearLayout>(Resource.Id.ll_checkbox_row_wrapper);
    }

    private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        // BindingAdapterPosition is RecyclerView.NO_POSITION (-1) if the holder is not currently
        // bound, so the callback can receive -1.
        checkBoxChecked?.Invoke(BindingAdapterPosition, e.IsChecked);
    }
}
