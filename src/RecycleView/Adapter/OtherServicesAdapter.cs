/*
 * Backs a RecyclerView of menu rows, each showing a model's title and description and forwarding
 * taps on the row to that model's ClickEvent. Rows get a top, middle or bottom background and
 * inner-shadow corner style by their position in the list. Because holders are recycled, the
 * boundModels map remembers which model's handler is attached to each holder, so OnBindViewHolder
 * can detach it before attaching the new one. Update swaps in a new list and redraws every row.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Portable.Models.OtherServices;
using System.Linq;

namespace SelveTor.Droid.RecycleView.Adapter;

public class OtherServicesAdapter : RecyclerViewAdapterBase
{
    private List<OtherServicesMenuModel> list;
    /// <summary>
    /// Keyed by holder, so it holds one entry per holder created, and each entry is overwritten on
    /// every rebind.
    /// </summary>
    private readonly Dictionary<OtherServicesRowViewHolder, OtherServicesMenuModel> boundModels = new Dictionary<OtherServicesRowViewHolder, OtherServicesMenuModel>();

    public OtherServicesAdapter(Activity activity, List<OtherServicesMenuModel> menuModels)
    {
        this.activity = activity;
        list = menuModels;
    }

    public override int ItemCount => list.Count;

    public override int GetItemViewType(int position)
    {
        // Every row uses the same view type, and OnCreateViewHolder passes this value straight to
        // Inflate as the layout resource id.
        return 2131624363;
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        var view = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
        var vh = new OtherServicesRowViewHolder(view, activity);
        // Set once per holder at creation, since the pairing of shadow and row view is the same
        // whatever model is bound later.
        vh.fl_innershadow.viewBelow = vh.ll_RowClick;
        return vh;
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
    {
        var model = list[position];
        var vh = viewHolder as OtherServicesRowViewHolder;
        if (vh is not null)
        {
            LinearLayout.LayoutParams linearParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            // With three items, row 0 takes the top style, row 1 the middle style and row 2 the
            // bottom style; a single-item list only ever takes the top branch.
            if (position == 0)
            {
                vh.ll_RowClick.SetBackgroundResource(Resource.Drawable.currentrow_bg);
                vh.fl_innershadow.SetRoundedCornersType(Enums.InnerShadowRoundedCornersType.Top);
            }
            else if (position < list.Count() - 1)
            {
                vh.ll_RowClick.SetBackgroundResource(Resource.Drawable.row_bg);
                vh.fl_innershadow.SetRoundedCornersType(Enums.InnerShadowRoundedCornersType.None);
                linearParams.SetMargins(0, -1, 0, 0);
            }
            else
            {
                vh.ll_RowClick.SetBackgroundResource(Resource.Drawable.lastrow_bg);
                vh.fl_innershadow.SetRoundedCornersType(Enums.InnerShadowRoundedCornersType.Bottom);
                linearParams.SetMargins(0, -1, 0, 0);
            }
            vh.serviceTitle.Text = model.Title;
            vh.serviceDescription.Text = model.Description;
            // The handler of the model previously bound to this holder is removed before the
            // current model's handler is added, so one tap fires only the current one.
            if (boundModels.TryGetValue(vh, out var previousModel))
                vh.ll_RowClick.Click -= previousModel.ClickEvent;
            vh.ll_RowClick.Click += model.ClickEvent;
            // Recorded so the next bind of this holder knows which handler to remove.
            boundModels[vh] = model;
        }
    }

    public void Update(List<OtherServicesMenuModel> menuModels)
    {
        // The list reference is replaced, not copied; handlers of old models stay attached until
        // each holder is rebound.
        list = menuModels;
        NotifyDataSetChanged();
    }

}
