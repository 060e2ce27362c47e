/*
 * Draws a segmented tab button whose text color, background shape and screen-reader label follow a
 * selected flag. SetRoundedCorners records the segment position and color, grey by default, but
 * changes nothing on screen. UpdateSelectedMode stores the flag and redraws everything, so callers
 * set the corners first and then call UpdateSelectedMode. InitConfig already calls it once with
 * false, using whatever type and color the fields hold by default.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content;
using Library.SelveTor.Portable.SharedResources;
using System;
using SelveTor.Droid.Enums;

namespace SelveTor.Droid.CustomWidgets;

public class ButtonTab : ButtonSingleClick
{
    private bool selectedMode;
    private ButtonTabType _buttonTabType;
    private ButtonTabColor _buttonTabColor;
    private readonly Context context;

    protected ButtonTab(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {}

    public ButtonTab(Context context) : base(context)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTab(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTab(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        this.context = context;
        InitConfig();
    }

    public ButtonTab(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        this.context = context;
        InitConfig();
    }

    private void InitConfig()
    {
        this.SetAllCaps(false);
        UpdateSelectedMode(false);
    }

    public void UpdateSelectedMode(bool isSelected)
    {
        selectedMode = isSelected;
        // Only the red variant sets text colors. A grey tab keeps whatever text color it already
        // had.
        if (_buttonTabColor == ButtonTabColor.Red)
        {
            this.SetTextColor(selectedMode
                ? ContextCompat.GetColorStateList(context, Resource.Color.ButtonTabFocusRedTextColor)
                : ContextCompat.GetColorStateList(context, Resource.Color.ButtonTabUnFocusRedTextColor));
        }

        // Background and description are refreshed on every call, selected or not, so both always
        // match the latest flag.
        UpdateBackground();
        UpdateContentDescription();
    }

    /// <summary>
    /// Only stores the values. Nothing on screen changes until the next UpdateSelectedMode call.
    /// </summary>
    public void SetRoundedCorners(ButtonTabType buttonTabType, ButtonTabColor buttonTabColor = ButtonTabColor.Grey)
    {
        _buttonTabType = buttonTabType;
        _buttonTabColor = buttonTabColor;
    }

    private void UpdateBackground()
    {
        // Picks one of ten drawables from type, color and selection. A type that matches no case
        // leaves the current background unchanged.
        switch (_buttonTabType)
        {
            // Single tabs ignore the color and use the same focus and unfocused drawables for red
            // and grey.
            case ButtonTabType.Single:
                if (selectedMode)
                {
                    this.SetBackgroundResource(Resource.Drawable.button_tab_round_137_focus);
                    break;
                }

                this.SetBackgroundResource(Resource.Drawable.button_tab_round_137_unfocused);
                break;
            // For example, Left + red + selected gives button_tab_round_left_red_focus, and Left +
            // grey + unselected gives button_tab_round_left_grey_unfocus.
            case ButtonTabType.Left:
                if (selectedMode)
                {
                    if (_buttonTabColor == ButtonTabColor.Red)
                    {
                        this.SetBackgroundResource(Resource.Drawable.button_tab_round_left_red_focus);
                        break;
                    }

                    this.SetBackgroundResource(Resource.Drawable.button_tab_round_left_grey_focus);
                    break;
                }

                if (_buttonTabColor == ButtonTabColor.Red)
                {
                    this.SetBackgroundResource(Resource.Drawable.button_tab_round_left_red_unfocus);
                    break;
                }

                this.SetBackgroundResource(Resource.Drawable.button_tab_round_left_grey_unfocus);
                break;
            case ButtonTabType.Right:
                if (selectedMode)
                {
                    if (_buttonTabColor == ButtonTabColor.Red)
                    {
                        this.SetBackgroundResource(Resource.Drawable.button_tab_round_right_red_focus);
                        break;
                    }

                    this.SetBackgroundResource(Resource.Drawable.button_tab_round_right_grey_focus);
                    break;
                }

                if (_buttonTabColor == ButtonTabColor.Red)
                {
                    this.SetBackgroundResource(Resource.Drawable.button_tab_round_right_red_unfocus);
                    break;
                }

                this.SetBackgroundResource(Resource.Drawable.button_tab_round_right_grey_unfocus);
                break;

        }
    }

    /// <summary>
    /// When selected, the accessibility "selected" text is joined straight onto Text, with no
    /// separator added here. Text is read only when this runs, so changing Text later needs another
    /// UpdateSelectedMode call to refresh the label.
    /// </summary>
    private void UpdateContentDescription()
    {
        //Screen reader
        ContentDescription = selectedMode ? AccessibilityResource.selected + Text : Text;
    }
}
