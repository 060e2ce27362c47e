/*
 * Base for the consent pages shown inside the consent dialog. OnCreate reads a serialized Page
 * from the fragment arguments. OnCreateView then inflates the shared pager layout, fills the title
 * and a body with one inline link, and hides the info line. Subclasses call this OnCreateView
 * first and then wire their own buttons on FragmentView. They share ConsentPreferences and the red
 * info message shown through DisplayInfoMessage.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Activities;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Page = Library.SelveTor.Portable.Models.WebService.Page;

namespace SelveTor.Droid.ConsentManager;

public abstract class ConsentChildFragmentBase : Fragment
{
    /// <summary>
    /// Argument key under which the hosting dialog stores the page as JSON; OnCreate reads it back.
    /// </summary>
    public static string PageKey = "page_key";
    protected Page Page;
    protected Android.Views.View FragmentView;
    protected CustomWidgets.TextviewPrimary _info_tv;

    /// <summary>
    /// Only restyles the info text in red; callers set its visibility themselves, and nothing
    /// happens before OnCreateView has found the view.
    /// </summary>
    public virtual void DisplayInfoMessage(string message){
        if (_info_tv != null){
            FontHelper.SetStyle(Context, _info_tv, message, FontSizeType.Body, FontFaceType.Medium,
                ColorHelper.RedHexD40918);
        }
    }


    /// <summary>
    /// Category id to consent flag; subclasses fill it from mandatory categories and user choices
    /// and hand it to the parent's SaveConsented.
    /// </summary>
    protected Dictionary<int, bool> ConsentPreferences = new();


    public override void OnCreate(Android.OS.Bundle savedInstanceState){
        base.OnCreate(savedInstanceState);
        if (Arguments != null){
            // OnCreateView reads Page, so the fragment needs these arguments before it is shown.
            Page = JsonHelper.Deserialize<Page>(Arguments.GetString(PageKey));
        }
    }




    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
        Android.OS.Bundle savedInstanceState){
        //Inflate the Layout (Display The UI)
        FragmentView = inflater.Inflate(Resource.Layout.consent_manager_view_pager, container, false);

        var textviewPrimaryTitle = FragmentView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_title);
        FontHelper.SetStyle(container.Context, textviewPrimaryTitle, Page.Title, FontSizeType.Heading24,
            FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);

        var textviewPrimaryTvBody = FragmentView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_body);
        // The body may hold one [title](target) link; the target is dropped and tapping the title
        // opens CookiesActivity.
        var resultData = ExtratLinkFromText(Page.Body);
        textviewPrimaryTvBody.SetTextLink(resultData.Item1,
            ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, HyperlinkHelper.Create(resultData.Item1,
                resultData.Item2, OpenCookiesAction), FontSizeType.Body);

        _info_tv = FragmentView.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_info);
        if (_info_tv != null){
            _info_tv.Visibility = Android.Views.ViewStates.Gone;

        }

        // Subclasses ignore this return value and return FragmentView instead.
        return base.OnCreateView(inflater, container, savedInstanceState);
    }


    protected void AddMandatoryPreferences(){
        // TryAdd keeps any choice already recorded for a category, so mandatory ones are set to
        // true only when missing.
        var categories = Page?.Categories?.Where(x => !x.IsOptional).ToList();
        if (categories != null)
            foreach (var category in categories)
                ConsentPreferences?.TryAdd(category.ConsentManagerCategoryId, true);
    }

    Tuple<string, string> ExtratLinkFromText(string text){
        if (string.IsNullOrEmpty(text)){
            return new Tuple<string, string>("", "");
        }

        var indexFirstBracket = text.IndexOf("[", StringComparison.Ordinal);
        var indexFirstClosingBracket = text.IndexOf("]", StringComparison.Ordinal);
        var indexSecondBracket = text.IndexOf("(", StringComparison.Ordinal);
        var indexSecondClosingBracket = text.IndexOf(")", StringComparison.Ordinal);
        // Only the first of each bracket counts, and ']' must sit directly before '('. For "See
        // [cookies](x) here" the indices are 4, 12, 13 and 15. That gives the title "cookies",
        // removes "[cookies](x)" and returns ("See cookies here", "cookies"). Any other text
        // yields two empty strings, so the body then shows nothing.
        if (indexFirstBracket < indexFirstClosingBracket && indexFirstClosingBracket < indexSecondBracket &&
            indexSecondBracket < indexSecondClosingBracket &&
            indexFirstClosingBracket + 1 == indexSecondBracket){
            var titleLink = text.Substring(indexFirstBracket + 1, indexFirstClosingBracket - indexFirstBracket - 1);
            text = text.Replace(
                text.Substring(indexFirstBracket, indexSecondClosingBracket - indexFirstBracket + 1),
                titleLink);

            return new Tuple<string, string>(text, titleLink);
        }

        return new Tuple<string, string>("", "");
    }

    private void OpenCookiesAction(){
        TransitionHelper.StartActivity<CookiesActivity>(Activity, FooterViewType.Close,
            TransitionAnimationType.SlideUpDown);
    }
}
