/*
 * Row of dot indicators for a paged view. Pages sets how many dots Render builds when the view
 * attaches to a window, and CurrentPage picks which dot gets the selected drawable and tint.
 * Render rebuilds every ImageView from scratch and then hands off to SetCurrentPageIndicator,
 * which replaces each dot's drawable. Setting CurrentPage later repeats only that second step, so
 * a change to Pages after attachment shows only when the view is attached again.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets
{
    public class PageControl : LinearLayout
    {
        //Private Variables
        private int _currentPage;
        /// <summary>
        /// Read only in Render, so set it before the view is attached.
        /// </summary>
        public int Pages;
        private List<ImageView> ivList = new List<ImageView>();
        private List<Drawable> drawableList = new List<Drawable>();
        private readonly Context context;

        //Constants
        private readonly int circleSize = 8;
        private readonly float circleSpacingDivider = 2.2f;

        //Public Properties
        public int CurrentPage
        {
            get => _currentPage;
            // A value outside 0 to Pages-1, or one set before Render has built the dots, is stored
            // but draws nothing until a later Render or a valid value.
            set
            {
                _currentPage = value;
                SetCurrentPageIndicator();
            }
        }

        /// <summary>
        /// Both tints are applied as color filters in Render and SetCurrentPageIndicator, so set
        /// them before attachment or before changing CurrentPage.
        /// </summary>
        public Color PageIndicatorTintColor = ColorHelper.ClearHex00FFFFFF;
        public Color CurrentPageIndicatorTintColor = ColorHelper.ClearHex00FFFFFF;

        /// <summary>
        /// Drawable resource ids for idle and selected dots. Both default to the same drawable, so
        /// only the tints tell them apart unless a caller changes them.
        /// </summary>
        public int normal_dot = Resource.Drawable.dot_generic;
        public int selected_dot = Resource.Drawable.dot_generic;

        protected PageControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public PageControl(Context context) : base(context)
        {
            this.context = context;
            InitConfig();
        }

        public PageControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitConfig();
        }

        public PageControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
            InitConfig();
        }

        public PageControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context,
            attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
            InitConfig();
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            Render();
        }

        private void InitConfig()
        {
            Orientation = Orientation.Horizontal;
        }

        private void Render()
        {
            RemoveAllViews();

            ivList = new List<ImageView>();
            drawableList = new List<Drawable>();

            // Zero or negative Pages leaves the control empty; the views and lists are still
            // cleared first.
            if (Pages <= 0) return;

            for (var i = 0; i < Pages; i++)
            {
                var iv = new ImageView(context);

                int width = ConvertionHelper.DensityToPixels(context, circleSize);

                // Spacing uses whole pixels: at density 3 the 8dp dot is 24px, 24 / 2.2 is
                // truncated to 10 and doubled to 20px of margin on each side, so neighbouring dots
                // sit 40px apart.
                int circleSpacing = (int) (width / circleSpacingDivider) * 2;
                var layoutParams = new LayoutParams(width, width);
                layoutParams.SetMargins(circleSpacing, 0, circleSpacing, 0);
                iv.LayoutParameters = layoutParams;

                Drawable circleDrawable;
                // Mutate gives each dot its own drawable state, so a color filter set on one does
                // not tint others loaded from the same resource.
                if (i == 0) circleDrawable = context.GetDrawable(selected_dot).Mutate();
                else circleDrawable = context.GetDrawable(normal_dot).Mutate();

                var filter = new PorterDuffColorFilter(PageIndicatorTintColor, PorterDuff.Mode.SrcAtop);
                circleDrawable.SetColorFilter(filter);
                iv.SetImageDrawable(circleDrawable);

                drawableList.Add(circleDrawable);
                ivList.Add(iv);
                AddView(iv);
            }

            // The drawables set above are replaced right away by the final normal and selected
            // ones.
            SetCurrentPageIndicator();
        }

        private void SetCurrentPageIndicator()
        {
            // Returns early when Render has not run, when the two lists differ in length, or when
            // CurrentPage is out of range.
            if (ivList.Count == 0 || drawableList.Count == 0 || ivList.Count != drawableList.Count || CurrentPage < 0 ||
                CurrentPage >= ivList.Count)
                return;

            // Every dot is reset to the normal drawable with SrcIn, which paints the tint over the
            // drawable's shape, before one dot is marked as selected.
            for (var i = 0; i < ivList.Count; i++)
            {
                var dotDrawable = context.GetDrawable(normal_dot).Mutate();

                var filter = new PorterDuffColorFilter(PageIndicatorTintColor, PorterDuff.Mode.SrcIn);
                dotDrawable.SetColorFilter(filter);

                ivList[i].SetImageDrawable(dotDrawable);
            }

            var selectedDotDrawable = context.GetDrawable(selected_dot).Mutate();
            var selectedFilter = new PorterDuffColorFilter(CurrentPageIndicatorTintColor, PorterDuff.Mode.SrcIn);
            selectedDotDrawable.SetColorFilter(selectedFilter);

            ivList[CurrentPage].SetImageDrawable(selectedDotDrawable);
        }
    }
}
