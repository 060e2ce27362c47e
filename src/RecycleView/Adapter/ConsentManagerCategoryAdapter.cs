/*
 * Keeps a consent value for each cookie category and shows each category as a titled row with a
 * switch. Every value it settles on is reported through onCategorySelected with the category's
 * index. The constructor writes the starting values into the given category objects, and
 * SetCategoriesTrue overrides them all. A switch change on an optional category updates its object
 * and reports it, while mandatory rows show a disabled switch.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// The cookie categories with a switch each; mandatory ones are on and cannot be switched off.
    /// A category starts as stored (or as the default given); every definite value, and every
    /// change, is reported with the category's position.
    /// </summary>
    public class ConsentManagerCategoryAdapter : RecyclerView.Adapter
    {
        private readonly Context context;
        private readonly List<ConsentManagerCategory> categories;
        private readonly Action<int, bool> onCategorySelected;

        public ConsentManagerCategoryAdapter(Context context, List<ConsentManagerCategory> categories, bool? defaultValue, Action<int, bool> onCategorySelected)
        {
            this.context = context;
            this.categories = categories ?? new List<ConsentManagerCategory>();
            this.onCategorySelected = onCategorySelected;
            for (int i = 0; i < this.categories.Count; i++)
            {
                var category = this.categories[i];
                // Mandatory categories are forced to true; optional ones keep their stored value,
                // or else take defaultValue. For example, an optional category with a null stored
                // value and a default of false gets false and reports (i, false). With a default
                // of null it stays null, is not reported, and its switch shows off.
                category.HasConsented = category.IsOptional ? category.HasConsented ?? defaultValue : true;
                if (category.HasConsented.HasValue)
                {
                    onCategorySelected?.Invoke(i, category.HasConsented.Value);
                }
            }
        }

        public override int ItemCount => categories.Count;

        /// <summary>
        /// Switches every category on, as when nothing was stored yet.
        /// </summary>
        public void SetCategoriesTrue()
        {
            for (int i = 0; i < categories.Count; i++)
            {
                // Mandatory categories are set as well (they are already true), so every index is
                // reported.
                categories[i].HasConsented = true;
                onCategorySelected?.Invoke(i, true);
            }
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new CategoryViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.consent_manager_category_row, parent, false));
            holder.Switch.CheckedChange += (s, e) =>
            {
                int position = holder.BindingAdapterPosition;
                // Only optional categories are written and reported, and only when the value
                // differs from the stored one. A bind that sets the switch to the value already
                // stored therefore reports nothing. A stale or missing position is ignored.
                if (position >= 0 && position < categories.Count && categories[position].IsOptional && categories[position].HasConsented != e.IsChecked)
                {
                    categories[position].HasConsented = e.IsChecked;
                    onCategorySelected?.Invoke(position, e.IsChecked);
                }
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is CategoryViewHolder categoryHolder)
            {
                var category = categories[position];
                context.SetStyle(categoryHolder.Title, category.Title, FontSizeType.Font16, FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
                context.SetStyle(categoryHolder.Description, category.Description ?? string.Empty, FontSizeType.Font14, FontFaceType.Regular, ColorHelper.RMGreyHex333333);
                // A null value shows as off.
                categoryHolder.Switch.Checked = category.HasConsented == true;
                // The disabled switch keeps the user from turning mandatory categories off.
                categoryHolder.Switch.Enabled = category.IsOptional;
                // Screen readers announce the category title for the switch.
                categoryHolder.Switch.ContentDescription = category.Title;
            }
        }

        private class CategoryViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; }
            public TextView Description { get; }
            public CompoundButton Switch { get; }

            public CategoryViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.tv_category_title);
                Description = itemView.FindViewById<TextView>(Resource.Id.tv_category_description);
                Switch = itemView.FindViewById<CompoundButton>(Resource.Id.switch_category);
            }
        }
    }
}
