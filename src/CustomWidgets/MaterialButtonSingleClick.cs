/*
 * A Material button with fixed styling: no all-caps, 100dp corners, a 24dp icon, a 2dp stroke, at
 * least 12dp of vertical padding and at least 48dp of height. Its Click field is debounced to one
 * call per delayTime unless SetSingleClick(false) turns that off. The styling is applied once, in
 * InitConfig, from each public constructor.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.Button;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.CustomWidgets;

public class MaterialButtonSingleClick : MaterialButton
{
    private bool clicked;
    private readonly int delayTime = 1000;

    public EventHandler Click;

    private bool singleCLick = true;

    public bool isFlat = true;
    
    public bool OnDark { get; set; }

    protected MaterialButtonSingleClick(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public MaterialButtonSingleClick(Context context) : base(context)
    {
        base.Click += SingleClick;
        InitConfig(null);
    }
    
    public MaterialButtonSingleClick(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        base.Click += SingleClick;
        InitConfig(attrs);
    }

    public MaterialButtonSingleClick(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        base.Click += SingleClick;
        InitConfig(attrs);
    }

    private void InitConfig(IAttributeSet attrs)
    {
        SetAllCaps(false);
        // Field initializers run before the constructor body, so isFlat is true here and the press
        // animator is removed. Changing isFlat later has no effect.
        if (isFlat) StateListAnimator = null;
        IconSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 24, Resources.DisplayMetrics);
        StrokeWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2, Resources.DisplayMetrics);
        CornerRadius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, Resources.DisplayMetrics);

        // The icon defaults to text-start gravity only when the XML does not set iconGravity.
        if (attrs == null || !HasAttribute(attrs, "iconGravity"))
            IconGravity = IconGravityTextStart;
        
        int paddingNormalizado = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 12, Resources.DisplayMetrics);
        // Raises top and bottom padding to at least 12dp. At density 2 that is 24 pixels, so a top
        // padding of 10 becomes 24 and a padding of 30 stays.
        SetPadding(PaddingLeft, PaddingTop < paddingNormalizado ? paddingNormalizado : PaddingTop, PaddingRight, PaddingBottom < paddingNormalizado ? paddingNormalizado : PaddingBottom);
    }

    private void SingleClick(object sender, EventArgs e)
    {
        if (singleCLick)
        {
            // DelayHelper clears the flag after delayTime, so taps repeated within that window are
            // ignored.
            if (!clicked)
            {
                clicked = true;
                Click?.Invoke(this, e);
                DelayHelper.Delay(delayTime, () => { clicked = false; });
            }
        }
        else
            Click?.Invoke(this, e);
    }

    public void SetSingleClick(bool enable)
    {
        singleCLick = enable;
    }

    public void FreeMemoryLeaks()
    {
        base.Click -= SingleClick;
        Click = null;
    }

    /// <summary>
    /// Matches by plain attribute name across the whole set and returns false for an empty set.
    /// </summary>
    protected bool HasAttribute(IAttributeSet attrs, string attributeName)
    {
        for (int i = 0; i < attrs.AttributeCount; i++)
        {
            if (attrs.GetAttributeName(i) == attributeName)
                return true;
        }
        return false;
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        int normalizedSize = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Resources.DisplayMetrics);
        // Keeps the measured width and raises the height to at least 48dp. At density 3, a
        // measured height of 120 becomes 144.
        if (MeasuredHeight < normalizedSize)
            SetMeasuredDimension(MeasuredWidth, normalizedSize);
    }
}
