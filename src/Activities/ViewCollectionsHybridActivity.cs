/*
 * Shows the collection journey's page of booked collections, opened on one collection when the
 * starting intent carries a "collection_id" extra. OnCreate reads that id before calling
 * base.OnCreate, because the base creation asks SetWebViewUrl for the address, and that address is
 * built from the id.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Library.SelveTor.Portable.Network.ApiUrls;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// The user's booked collections in the collection journey's web view, opened on one collection
    /// when a link or notification names it ("collection_id").
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class ViewCollectionsHybridActivity : ConsumerCollectionsHybridActivity
    {
        public const string KeyCollectionId = "collection_id";

        private string collectionId;

        /// <summary>
        /// Uses the collection title when the base class gives none.
        /// </summary>
        protected override string ToolBarTitle => base.ToolBarTitle ?? StringResource.collection;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            if (IntentHelper.ContainsKey(Intent, KeyCollectionId))
            {
                collectionId = Intent.GetStringExtra(KeyCollectionId);
                IntentHelper.ClearKey(Intent, KeyCollectionId);
            }

            // Must come after the id is read, because the base OnCreate calls SetWebViewUrl below
            // while it loads the page.
            base.OnCreate(savedInstanceState);
        }

        protected override string SetWebViewUrl() => HybridJourneysUrl.ViewCollectionsUrl(collectionId);
    }
}
