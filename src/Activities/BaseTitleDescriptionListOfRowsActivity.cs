/*
 * Builds a screen with a single vertical list of title and description rows. OnCreate sets the
 * layout, paints the root white and builds a toolbar, then binds the rows from GetRowsDefinition
 * to a BaseListViewAdapter. Subclasses supply the title and the rows, and may override IsRootPage
 * and GetLayoutId.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Network.HttpClientRequest.WithoutClientRequestBase;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using View = Android.Views.View;

namespace SelveTor.Droid.Activities
{
    public abstract class BaseTitleDescriptionListOfRowsActivity : ConsentManagerActivity
    {
        /// <summary>
        /// Null until InitRows runs at the end of OnCreate. Protected so subclasses can reach it
        /// afterwards.
        /// </summary>
        protected BaseListViewAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Must come before the FindViewById calls below and in InitRows, which search this
            // layout.
            SetContentView(GetLayoutId());

            FindViewById<LinearLayout>(Resource.Id.ll_root).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            // A root page passes no back callback. Otherwise back finishes this activity with a
            // slide animation.
            if (IsRootPage())
            {
                new General.CustomToolbar(this, GetTitle(), null, null, false, null, true);
            }
            else
            {
                new General.CustomToolbar(this, GetTitle(), null, null, false, () => TransitionHelper.Finish(this, TransitionAnimationType.SlideLeftRight), false);
            }

            // Footer should always exist for visual purposes
            footer = new Base.Footer(this, thisViewType);

            InitRows();
        }

        protected abstract string GetTitle();

        protected abstract List<RecyclerViewRowTitleDescription> GetRowsDefinition();

        protected virtual bool IsRootPage() => false;

        /// <summary>
        /// The layout must contain ll_root and rv_base.
        /// </summary>
        protected virtual int GetLayoutId() => 2131623969;

        private void InitRows()
        {
            // Runs on each creation of the activity, so the subclass builds the list anew each
            // time.
            var list = GetRowsDefinition();
            
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_base);
            
            recyclerView.NestedScrollingEnabled = false;

            recyclerView.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            
            adapter = new BaseListViewAdapter(this ,list);

            var layoutManager = new LinearLayoutManager(this);

            recyclerView.SetLayoutManager(layoutManager);
            recyclerView.SetAdapter(adapter);
        }
    }
}
