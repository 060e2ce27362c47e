/*
 * Keeps the views of one accessibility preference row so an adapter can set icon, texts and switch
 * state on each bind. Nothing here listens to the switch or the how-it-works link; any handler is
 * attached elsewhere. Handlers on a reused view stay on it across items.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.MaterialSwitch;
using SelveTor.Droid.CustomWidgets;

namespace SelveTor.Droid.RecycleView.ViewHolder
{
    /// <summary>
    /// An accessibility preference: icon, title, description, a "how it works" link and the switch.
    /// </summary>
    public class MyAccountAccessibilityPreferencesViewHolder : RecyclerView.ViewHolder
    {
        public ImageView iv_accessibility_preference { get; }
        public TextviewPrimary tv_accessibility_preference_title { get; }
        public TextviewPrimary tv_accessibility_preference_description { get; }
        public TextviewPrimary tv_accessibility_preference_how_it_works { get; }
        /// <summary>
        /// The switch keeps its checked state when the holder is recycled, so whoever binds the row
        /// must set it for every item.
        /// </summary>
        public MaterialSwitch preference_switch { get; }

        public MyAccountAccessibilityPreferencesViewHolder(View itemView) : base(itemView)
        {
            iv_accessibility_preference = itemView.FindViewById<ImageView>(Resource.Id.iv_accessibility_preference);
            tv_accessibility_preference_title = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_accessibility_preference_title);
            tv_accessibility_preference_description = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_accessibility_preference_description);
            tv_accessibility_preference_how_it_works = itemView.FindViewById<TextviewPrimary>(Resource.Id.tv_accessibility_preference_how_it_works);
            preference_switch = itemView.FindViewById<MaterialSwitch>(Resource.Id.preference_switch);
        }
    }
}
