/*
 * Shows the accessibility delivery preferences, knock louder and wait longer, each as a row with
 * an icon, texts, a "how it works" link and a switch. The switch values live in
 * isKnockPreferenceSet and isWaitPreferenceSet: each bind copies them into the switch, and the
 * CheckedChange handlers copy user changes back, so callers read those properties for the current
 * choice. The link opens a bottom sheet, and a bundle flag tells it which preference to explain.
 * UpdateTable supplies the rows, and the public view fields only point at the views of the row
 * bound most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Google.Android.Material.MaterialSwitch;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.JourneyMyAccount;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class MyAccountAccessibilityPreferencesAdapter : RecyclerViewAdapterBase
	{
        /// <summary>
        /// Starts empty rather than null, so ItemCount is 0 before UpdateTable is called.
        /// </summary>
        private List<DeliveryPreferencesModel> _preference_list;
        /// <summary>
        /// Reassigned on every bind, so after scrolling these refer to whichever row was bound
        /// last, not to a particular preference.
        /// </summary>
        public TextviewPrimary tv_accessibility_preference_how_it_works,tv_title,tv_value;
        public MaterialSwitch sw_preference;
        /// <summary>
        /// Public, so it can be set before binding; each bind copies it into the switch, and the
        /// knock switch handler writes user changes back.
        /// </summary>
        public bool isKnockPreferenceSet { get; set; }
        /// <summary>
        /// Plays the same role as isKnockPreferenceSet, for the wait-longer row.
        /// </summary>
        public bool isWaitPreferenceSet { get; set; }

        public MyAccountAccessibilityPreferencesAdapter(Activity activity)
        {
            this.activity = activity;
            _preference_list = new List<DeliveryPreferencesModel>();
        }

        public override int ItemCount => _preference_list.Count;

        public override int GetItemViewType(int position)
        {
            return Resource.Layout.row_item_my_account_accessibility;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View view = LayoutInflater.From(parent.Context)?.Inflate(viewType, parent, false);
            return new MyAccountAccessibilityPreferencesViewHolder(view);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Binding is skipped unless the position lies inside the current list.
            if (holder is MyAccountAccessibilityPreferencesViewHolder PreferenceViewHolder && _preference_list.Count > 0
                && position >= 0 && position < _preference_list.Count)
            {
                var preference = _preference_list[position];

                // The two checks are independent; a subtype matching neither leaves the row's
                // views as they were from any previous bind.
                if (DeliveryPreferenceHelper.IsKnockLouderPreference(preference.Subtype))
				{
                    PreferenceViewHolder.iv_accessibility_preference.SetImageResource(Resource.Drawable.ic_delivery_preference_knock_louder, null);
                    tv_title = PreferenceViewHolder.tv_accessibility_preference_title;
                    FontHelper.SetStyle(activity, tv_title, StringResource.knock_louder,
                        FontSizeType.Body, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                    tv_value = PreferenceViewHolder.tv_accessibility_preference_description;
                    FontHelper.SetStyle(activity, tv_value, StringResource.need_us_to_knock_louder_at_the_door, FontSizeType.Body,
                        FontFaceType.Regular,ColorHelper.RMGreyHex404044);
                    tv_accessibility_preference_how_it_works = PreferenceViewHolder.tv_accessibility_preference_how_it_works;
					// Handlers from an earlier bind are removed before attaching, so a recycled row
					// keeps a single subscription.
					tv_accessibility_preference_how_it_works.Click -= knock_louder_accessibility_preference_how_it_works_Click;
					tv_accessibility_preference_how_it_works.Click -= wait_longer_accessibility_preference_how_it_works_Click;
					tv_accessibility_preference_how_it_works.Click+= knock_louder_accessibility_preference_how_it_works_Click;
                    // The handler is chosen per row type, so the same recycled switch can write to
                    // either property, depending on the row bound to it.
                    sw_preference = PreferenceViewHolder.preference_switch;
					// Checked is set before the handler is attached in this bind. Handlers left
					// from an earlier bind are removed first, so none fires on this assignment.
					sw_preference.CheckedChange -= Knock_preference_switch_CheckedChange;
					sw_preference.CheckedChange -= Wait_preference_switch_CheckedChange;
					sw_preference.Checked = isKnockPreferenceSet;
                    sw_preference.CheckedChange += Knock_preference_switch_CheckedChange;
                }

                // Same steps as the knock-louder branch, with the wait-longer texts, icon, sheet
                // flag and switch value.
                if (DeliveryPreferenceHelper.IsWaitLongerPreference(preference.Subtype))
                {
                    PreferenceViewHolder.iv_accessibility_preference.SetImageResource(Resource.Drawable.icon_wait_longer, null);
                    tv_title = PreferenceViewHolder.tv_accessibility_preference_title;
                    FontHelper.SetStyle(activity, tv_title, StringResource.more_time_required,
                        FontSizeType.Body, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                    tv_value = PreferenceViewHolder.tv_accessibility_preference_description;
                    FontHelper.SetStyle(activity, tv_value, StringResource.need_more_time_to_answer_the_door, FontSizeType.Body,
                        FontFaceType.Regular, ColorHelper.RMGreyHex404044);
                    tv_accessibility_preference_how_it_works = PreferenceViewHolder.tv_accessibility_preference_how_it_works;
                    tv_accessibility_preference_how_it_works.Click -= knock_louder_accessibility_preference_how_it_works_Click;
                    tv_accessibility_preference_how_it_works.Click -= wait_longer_accessibility_preference_how_it_works_Click;
                    tv_accessibility_preference_how_it_works.Click += wait_longer_accessibility_preference_how_it_works_Click;
                    sw_preference = PreferenceViewHolder.preference_switch;
                    sw_preference.CheckedChange -= Knock_preference_switch_CheckedChange;
                    sw_preference.CheckedChange -= Wait_preference_switch_CheckedChange;
                    sw_preference.Checked = isWaitPreferenceSet;
                    sw_preference.CheckedChange += Wait_preference_switch_CheckedChange; ;
                }
            }
        }
        /// <summary>
        /// Opens the explanation sheet with the knock flag; the tag lookup stops a second sheet
        /// from opening while one with that tag is still attached. The activity must be an
        /// AppCompatActivity, or the cast throws.
        /// </summary>
        void knock_louder_accessibility_preference_how_it_works_Click(object sender, EventArgs e)
        {
            if (((AppCompatActivity)activity).SupportFragmentManager.FindFragmentByTag("AccessibilityPreferenceBottomSheetDialog") == null)
            {
                MyAccountBottomSheetFragment deliveryPreferenceBottomSheetFragment = new MyAccountBottomSheetFragment();
                Bundle bundle = new Bundle();
                bundle.PutBoolean("key_knock_preference", true);
                deliveryPreferenceBottomSheetFragment.Arguments = bundle;
                deliveryPreferenceBottomSheetFragment.Show(((AppCompatActivity)activity).SupportFragmentManager, "AccessibilityPreferenceBottomSheetDialog");
            }
        }
        /// <summary>
        /// Same as the knock handler but sets key_time_preference; both sheets share one tag, so
        /// neither opens while the other is shown.
        /// </summary>
        void wait_longer_accessibility_preference_how_it_works_Click(object sender, EventArgs e)
        {
            if (((AppCompatActivity)activity).SupportFragmentManager.FindFragmentByTag("AccessibilityPreferenceBottomSheetDialog") == null)
            {
                MyAccountBottomSheetFragment deliveryPreferenceBottomSheetFragment = new MyAccountBottomSheetFragment();
                Bundle bundle = new Bundle();
                bundle.PutBoolean("key_time_preference", true);
                deliveryPreferenceBottomSheetFragment.Arguments = bundle;
                deliveryPreferenceBottomSheetFragment.Show(((AppCompatActivity)activity).SupportFragmentManager, "AccessibilityPreferenceBottomSheetDialog");
            }
        }

        /// <summary>
        /// Only updates the stored value; nothing is saved or sent from here.
        /// </summary>
        void Knock_preference_switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
            isKnockPreferenceSet = e.IsChecked;
        }
        void Wait_preference_switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            isWaitPreferenceSet = e.IsChecked;
        }
        /// <summary>
        /// Refreshes the rows and scrolls to the top without storing the given list, so the rows
        /// still come from _preference_list; a null or empty list does nothing.
        /// </summary>
        public void UpdatePreferenceTable(List<DeliveryPreferenceModel> model, RecyclerView rv)
        {
            if (model != null && model.Count > 0)
            {
                NotifyDataSetChanged();
                rv?.ScrollTo(0, 0);
            }
        }
        /// <summary>
        /// A null or empty list is ignored and the current rows stay; otherwise the list is
        /// replaced, every row is rebound and the view scrolls to the top.
        /// </summary>
        public void UpdateTable(List<DeliveryPreferencesModel> model, RecyclerView rv)
        {
            if (model != null && model.Count > 0)
            {
                _preference_list = model;
                NotifyDataSetChanged();
                rv?.ScrollTo(0, 0);
            }
        }
    }
}
