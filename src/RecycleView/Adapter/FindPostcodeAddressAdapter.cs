/*
 * Drives a postcode search screen as a RecyclerView. Row 0 is a header with the search field, the
 * find button and an optional title, and the rows below it show results. In capture mode, the
 * results are a list of address candidates. In retrieve mode, there is a single row with one
 * resolved address label. The host switches modes through the two UpdateModel overloads. Row taps
 * are sent to the address-find interface, while search requests go out through the button-click
 * interface. The header holder is stored so that the host can drive its search-limit and
 * results-text display.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Helpers;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.AddressFind;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter.Base;
using SelveTor.Droid.RecycleView.ViewHolder;
using Library.SelveTor.Shared.Helper;
using Android.Views.InputMethods;

namespace SelveTor.Droid.RecycleView.Adapter
{
    public class FindPostcodeAddressAdapter : RecyclerViewAdapterBase
    {
        private readonly IAddressFind iPostcodeAnywhere;
        private readonly IRecyclerViewButtonClick iRecyclerViewButtonClick;

        private AddressFindCaptureModel _captureModel;
        private AddressModel _retrieveModel;
        /// <summary>
        /// Selects which model feeds the result rows; the UpdateModel overloads are the only places
        /// that change it.
        /// </summary>
        private bool isCapture = true;
        /// <summary>
        /// Set when the header row is created. The public helpers use null-conditional access, so
        /// they do nothing before that.
        /// </summary>
        private FindPostcodeAddressContentAreaViewHolder contentAreaViewHolder;
        /// <summary>
        /// Offset of one for the header row. Result row n maps to model item n - 1.
        /// </summary>
        private readonly int HeaderRow = 1;
        /// <summary>
        /// Set to true by either UpdateModel call, and cleared after accessibility focus has been
        /// moved to the first result.
        /// </summary>
        private bool sendFocusToFirstItem = false;
        private bool _isAllowedSelection = true;
        private bool isTitleVisible = false;
        private readonly string pageTitle;



        public FindPostcodeAddressAdapter(Activity activity,
                                            IRecyclerViewButtonClick iRecyclerViewButtonClick,
                                            IAddressFind iPostcodeAnywhere,
                                            bool IsTitleVisible = false,
                                            string pageTitle = null)
        {
            this.activity = activity;
            this.iRecyclerViewButtonClick = iRecyclerViewButtonClick;
            this.iPostcodeAnywhere = iPostcodeAnywhere;
            isTitleVisible = IsTitleVisible;
            this.pageTitle = pageTitle;

            _captureModel = new AddressFindCaptureModel();
            _retrieveModel = new AddressModel();
        }

        public override int ItemCount
        {
            get
            {
                // Capture mode with 3 items gives 4 rows. Retrieve mode always has 2 rows, even
                // when the retrieved label is null.
                if (isCapture)
                {
                    return _captureModel.Items.Count + HeaderRow;
                }
                else
                {
                    return 1 + HeaderRow;
                }
                
            }
        }

        public override int GetItemViewType(int position)
        {

            if (position == 0)
            {
                return Resource.Layout.FindPostCodeAddressContentAreaLayout;
            }
            else
            {
                return Resource.Layout.findPostCodeAddressResultsLayout;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // View types are layout resource ids, so the type can be inflated directly.
            var itemView = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);

            switch (viewType)
            {
                case Resource.Layout.FindPostCodeAddressContentAreaLayout:
                    contentAreaViewHolder = new FindPostcodeAddressContentAreaViewHolder(itemView,
                                        HideKeyboardHandler,
                                        activity,
                                        pageTitle);

                    // Handlers are attached here rather than in bind, so each header holder
                    // subscribes exactly once. Any editor action on the postcode input starts a
                    // search, whatever the action id.
                    contentAreaViewHolder.PostCode.Input.EditorAction += EtSearchbarEditorAction;
                    contentAreaViewHolder.PostCode.SetCursorColor(ColorHelper.RedHexD40918);

                    contentAreaViewHolder.btn_find_address.Click += BtnFindAddressClick;

                    if (isTitleVisible)
                    {
                        contentAreaViewHolder.PageTitle.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        contentAreaViewHolder.PageTitle.Visibility = ViewStates.Gone;
                    }

                    return contentAreaViewHolder;
                case Resource.Layout.findPostCodeAddressResultsLayout:
                    var resultsHolder = new FindPostcodeAddressResultsViewHolder(activity, itemView);

                    // The item index is computed at tap time from LayoutPosition, so it follows
                    // the row's current position rather than the one it had when created.
                    resultsHolder.ll_selector_card.Click += (c, e) =>
                    {
                        if (_isAllowedSelection)
                        {
                            if (isCapture)
                            {
                                iPostcodeAnywhere?.RowSelectedCapture(_captureModel.Items[resultsHolder.LayoutPosition - HeaderRow].Id);
                            }
                            else
                            {
                                iPostcodeAnywhere?.RowSelectedRetrieve(_retrieveModel.Id);
                            }
                        }
                    };
                    
                    // A long press copies the address only while selection is disabled; while
                    // selection is allowed, long presses are ignored.
                    resultsHolder.ll_selector_card.LongClick += (c, e) =>
                    {
                        if (!_isAllowedSelection)
                        {
                            CopyTextToClipBoard(resultsHolder);
                        }
                    };

                    return resultsHolder;
            }
            return null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // Header rows are not touched in bind; their setup is done once in OnCreateViewHolder.
            if (viewHolder.ItemViewType == Resource.Layout.findPostCodeAddressResultsLayout)
            {
                if (viewHolder is FindPostcodeAddressResultsViewHolder holder)
                {
                    if (isCapture)
                    {
                        holder.tv_address_1.Text = _captureModel.Items[position - HeaderRow].GetAddressHeader();
                        // Because of the header, position equals the item's 1-based number. The
                        // second of five items is read as its text, a pause and "button", then 2,
                        // a pause and "of", then 5.
                        holder.tv_address_1.ContentDescription = holder.tv_address_1.Text
                            + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.button)
                            + position.ToString()
                            + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.of)
                            + _captureModel.Items.Count.ToString();
                        holder.tv_address_1.Gravity = GravityFlags.Left;

                        holder.tv_address_2.Text = _captureModel.Items[position - HeaderRow].GetAddressDetails();
                        holder.tv_address_2.ContentDescription = holder.tv_address_2.Text
                            + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.button)
                            + position.ToString()
                            + TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.of)
                            + _captureModel.Items.Count.ToString();
                        holder.tv_address_2.Gravity = GravityFlags.Left;
                        holder.tv_address_2.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        // In retrieve mode, a null label leaves whatever text the recycled holder
                        // already showed.
                        if (_retrieveModel.Label != null)
                        {
                            // The first line of the label goes to SetStyle as an extra argument,
                            // alongside the full label.
                            char[] separator = { '\n' };
                            //SeparateText to separate LineOne
                            string[] splitNewLineString = _retrieveModel.Label.Split(separator);
                            if (splitNewLineString.Length > 0)
                            {
                                FontHelper.SetStyle(activity, holder.tv_address_1, _retrieveModel.Label, Library.SelveTor.Portable.Enums.FontSizeType.Size18,
                                    Library.SelveTor.Portable.Enums.FontFaceType.Book,
                                    ColorHelper.BlackHex2A2A2D,
                                    splitNewLineString[0],
                                    string.Empty);
                            }
                            else
                            {
                                FontHelper.SetStyle(activity, holder.tv_address_1, _retrieveModel.Label, Library.SelveTor.Portable.Enums.FontSizeType.Size18,
                                    Library.SelveTor.Portable.Enums.FontFaceType.Book,
                                    ColorHelper.BlackHex2A2A2D,
                                    _retrieveModel.Label,
                                    string.Empty);
                            }

                            // The single retrieved address is shown as one centred line, with the
                            // second text view hidden.
                            holder.tv_address_2.Visibility = ViewStates.Gone;
                            holder.tv_address_1.ContentDescription = holder.tv_address_1.Text;
                            holder.tv_address_1.Gravity = GravityFlags.Center;
                        }
                    }

                    // The arrow shows whether tapping a row does anything, matching the check in
                    // the click handler.
                    if (_isAllowedSelection)
                    {
                        holder.iv_arrow.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        holder.iv_arrow.Visibility = ViewStates.Gone;
                    }

                    // Focus is moved once, when the first result row (position 1) is bound after
                    // an update. Clearing the flag first stops later rebinds from moving focus
                    // again.
                    if (position == 1 && sendFocusToFirstItem)
                    {
                        sendFocusToFirstItem = false;
                        TalkBackHelper.SendFocus(holder.ll_selector_card);
                    }


                }
            }
        }

        private void CopyTextToClipBoard(FindPostcodeAddressResultsViewHolder resultsHolder)
        {
            ClipboardManager clipboard = (ClipboardManager)activity.GetSystemService(Context.ClipboardService);
            // Only the first address line is copied.
            ClipData clip = ClipData.NewPlainText("Android Clipboard", resultsHolder.tv_address_1.Text);
            clipboard.PrimaryClip = clip;
            Toast.MakeText(activity, StringResource.address_copied_to_clipboard, ToastLength.Short).Show();
        }

        /// <summary>
        /// Switches to capture mode and replaces the retrieve model with an empty one. The whole
        /// list is then rebound, so the row count becomes the number of candidates plus one.
        /// </summary>
        public void UpdateModel(AddressFindCaptureModel captureModel)
        {
            _retrieveModel = new AddressModel();
            isCapture = true;
            sendFocusToFirstItem = true;

            _captureModel = captureModel;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// Switches to retrieve mode with exactly one result row, and resets the capture list to an
        /// empty model.
        /// </summary>
        public void UpdateModel(AddressModel retrieveModel)
        {
            _captureModel = new AddressFindCaptureModel();
            isCapture = false;
            sendFocusToFirstItem = true;

            _retrieveModel = retrieveModel;

            NotifyDataSetChanged();
        }

        public void DisplaySearchLimit(bool updateSearchCounter)
        {
            contentAreaViewHolder?.DisplaySearchLimit(updateSearchCounter);
        }

        public void ShowResultsText()
        {
            contentAreaViewHolder?.ShowResultsText();
        }

        public void HideResultText()
        {
            contentAreaViewHolder?.HideResultsText();
        }

        /// <summary>
        /// Only updates the flag; rows already bound keep their arrow visibility until they are
        /// bound again.
        /// </summary>
        public void AllowSelection(bool isAllowedSelection)
        {
            _isAllowedSelection = isAllowedSelection;
        }

        /// <summary>
        /// Writes the filtered postcode back into the input before reading PostCode.Value and
        /// passing it, keyed by the search bar's view id, to the button-click interface.
        /// </summary>
        private void FindAddress()
        {
            contentAreaViewHolder.PostCode.Input.Text = FindAddressPostcodeHelper.FilterAddressOfInvalidCharacters(contentAreaViewHolder.PostCode.Value);
            iRecyclerViewButtonClick.ButtonClick(contentAreaViewHolder.et_searchbar.Id, new string[] { contentAreaViewHolder.PostCode.Value });
        }

        /// <summary>
        /// Both getters return null until the header row has been created.
        /// </summary>
        internal View GetSearchbar()
        {
            return contentAreaViewHolder?.et_searchbar;
        }

        internal View GetLimitMessageTextView()
        {
            return contentAreaViewHolder?.tv_limit_message;
        }

        private void BtnFindAddressClick(object sender, System.EventArgs e)
        {
            FindAddress();
        }

        private void EtSearchbarEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            FindAddress();
        }
    }
}
