/*
 * Describes rows for icon, title and description lists: each row type names its layout through the
 * virtual GetRowLayoutResourceId, and subclasses override it to pick another layout. The base
 * carries Id, Title, a right icon defaulting to the arrow drawable and an Action; only one
 * subclass adds a Description.
 */
using System;

namespace SelveTor.Droid.RecycleView.Adapter;

public class RecyclerViewRowTitleDescription
{
    /// <summary>
    /// Overridden by each subclass in this file; code that inflates rows can call it on the base
    /// type to get the layout for the actual row type.
    /// </summary>
    public virtual int GetRowLayoutResourceId()
    {
        return Resource.Layout.recycler_row_layout_icon_title_description;
    }

    public int Id { get; set; }
    public string Title { get; set; }
    public int RightIconResourceId { get; set; } = Resource.Drawable.rightarrow_bg;
    public Action Action { get; set; }
}

public class RecyclerViewTitleDescriptionRowDescription : RecyclerViewRowTitleDescription
{
    public override int GetRowLayoutResourceId()
    {
        return Resource.Layout.recycler_row_layout_icon_title_description_description;
    }

    /// <summary>
    /// Only rows of this type carry a second text line, matching their layout.
    /// </summary>
    public string Description { get; set; }
}

public class RecyclerViewHelpPageItemsTintedRed : RecyclerViewRowTitleDescription
{
    public override int GetRowLayoutResourceId()
    {
        return Resource.Layout.recycler_row_layout_icon_title_highlighted_on_press;
    }
}

public class RecyclerViewShowMeHowItWorksRedTint : RecyclerViewRowTitleDescription
{
    public override int GetRowLayoutResourceId()
    {
        return Resource.Layout.recycler_row_layout_icon_title_leading;
    }
}
