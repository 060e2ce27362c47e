/*
 * Builds a screen with two vertical lists of title and description rows, one for FAQ and one for
 * HIW, each in its own RecyclerView. OnCreate sets the layout, paints the root white and builds a
 * toolbar whose back action depends on IsRootPage. It then calls InitRows, which asks the subclass
 * for both row lists and binds each one to its own BaseListViewAdapter. Subclasses supply the
 * title and rows, and may override IsRootPage and GetLayoutId.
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
    public abstract class BaseHelpAndSupportListOfRowsActivity : ConsentManagerActivity
    {
        /// <summary>
        /// Protected so subclasses can reach the adapters. Both are null until InitRows runs at the
        /// end of OnCreate.
        /// </summary>
        protected BaseListViewAdapter adapterFaq;
        protected BaseListViewAdapter adapterHiw;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set first, because the FindViewById calls here and in InitRows
            // look up views in it.
            SetContentView(GetLayoutId());

            FindViewById<LinearLayout>(Resource.Id.ll_root).SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

            // A root page gets no back callback and passes true as the last argument. Other pages
            // get a callback that finishes this activity with a slide animation.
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

        protected abstract List<RecyclerViewRowTitleDescription> GetFaqRowsDefinition();

        protected abstract List<RecyclerViewRowTitleDescription> GetHiwRowsDefinition();

        /// <summary>
        /// Defaults to false, so pages show a back action unless a subclass overrides this.
        /// </summary>
        protected virtual  bool IsRootPage() => false;

        /// <summary>
        /// Used unless a subclass overrides it. The layout must contain ll_root, rv_faq and rv_hiw.
        /// </summary>
        protected virtual int GetLayoutId() => 2131623969;

        private void InitRows()
        {
            // Both row lists are asked for each time the activity is created.
            var listFaq = GetFaqRowsDefinition();
            var listHiw = GetHiwRowsDefinition();
            
            
            var recyclerViewFaq = FindViewById<RecyclerView>(Resource.Id.rv_faq);
            
            // Turns off nested scrolling for this list.
            recyclerViewFaq.NestedScrollingEnabled = false;

            recyclerViewFaq.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));

            
            var recyclerViewHiw = FindViewById<RecyclerView>(Resource.Id.rv_hiw);
            
            recyclerViewHiw.NestedScrollingEnabled = false;

            recyclerViewHiw.AddItemDecoration(new DividerItemDecoration(this, DividerItemDecoration.Vertical));
            
            /* FAQ ADAPTER */
            
            adapterFaq = new BaseListViewAdapter(this, listFaq);

            var layoutManager = new LinearLayoutManager(this);

            recyclerViewFaq.SetLayoutManager(layoutManager);
            recyclerViewFaq.SetAdapter(adapterFaq);
            
            /* HIW ADAPTER */
            
            adapterHiw = new BaseListViewAdapter(this ,listHiw);

            // A LayoutManager can be attached to only one RecyclerView, so the second list needs
            // its own instance.
            var layoutManager2 = new LinearLayoutManager(this);

            recyclerViewHiw.SetLayoutManager(layoutManager2);
            recyclerViewHiw.SetAdapter(adapterHiw);
        }
    }
}
