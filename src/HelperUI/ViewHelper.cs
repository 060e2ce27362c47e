/*
 * View utilities: a runtime-type ancestry check, smooth scrolling that brings a nested view into
 * sight inside a ScrollView, and switching a text input's error state on and off. The two error
 * methods update both a MaterialTextInput and a Material TextInputLayout. They report any
 * exception to Sentry instead of throwing.
 */
using System;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.General;

namespace SelveTor.Droid.HelperUI
{
    internal class ViewHelper
    {
        /// <summary>
        /// Walks the BaseType chain of the view's runtime class, so a subclass of ScrollView counts
        /// as a ScrollView. Interfaces are never checked, and reaching the top of the chain without
        /// a match returns false.
        /// </summary>
        public static bool InstanceOf(View child, Type parentType)
        {
            if (child.GetType().Equals(parentType))
            {
                return true;
            }

            Type superclass = child.GetType();
            do
            {
                superclass = superclass.BaseType;

                if (superclass == null)
                {
                    return false;
                }
            } while (!superclass.Equals(parentType));

            return true;
        }

        public static void ScrollToView(ScrollView scrollview, View viewToBeShown)
        {
            if (scrollview == null || viewToBeShown == null)
            {
                return;
            }

            // Posted so the Top offsets are read after layout. Adding the Top of the view and of
            // each ancestor below the ScrollView gives its offset in the scroll content. For
            // example, Top 300 inside a container at Top 40 gives 340, and the scroll goes to 320.
            scrollview.Post(() =>
            {
                int scrollToSize = viewToBeShown.Top;
                if (viewToBeShown.Parent != null)
                {
                    while (!(InstanceOf((View)viewToBeShown.Parent, typeof(ScrollView))))
                    {
                        if (viewToBeShown.Parent == null)
                        {
                            break;
                        }

                        viewToBeShown = (View)viewToBeShown.Parent;
                        scrollToSize += viewToBeShown.Top;
                    }
                }

                //... decrease the scroll height by 20. It looks bettter to the user.
                int somePadding = scrollToSize > 20 ? 20 : 0;
                scrollview.SmoothScrollTo(0, scrollToSize - somePadding);
            });
        }

        public static void SetValidHideError(TextInputLayout? textInputLayout, MaterialTextInput? materialTextInput)
        {
            try
            {
                materialTextInput?.SetValid();
                if (textInputLayout is not null)
                {
                    var textView = textInputLayout.FindViewById<TextView>(Resource.Id.textinput_error);
                    if (textView is not null)
                    {
                        textInputLayout.Error = null;
                        // Drawing the error text at 0 px hides any text left in the error view
                        // after the error is cleared.
                        textView.SetTextSize(ComplexUnitType.Px, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(ViewHelper), ex, nameof(SetValidHideError));
            }
        }

        /// <summary>
        /// The default single space marks the field invalid with no visible text, because the error
        /// text size is then set to 0. Any other message is drawn at the small font size.
        /// </summary>
        public static void SetInvalidShowError(TextInputLayout? textInputLayout, MaterialTextInput? materialTextInput,
            string errorMessage = " ")
        {
            try
            {
                materialTextInput?.SetInvalid(errorMessage);
                if (textInputLayout is not null)
                {
                    var textView = textInputLayout.FindViewById<TextView>(Resource.Id.textinput_error);
                    if (textView is not null)
                    {
                        textInputLayout.Error = errorMessage;
                        textView.SetTextSize(ComplexUnitType.Px,
                            errorMessage == " " ? 0 : FontHelper.GetFontSize(Android.App.Application.Context,
                                FontSizeType.Small));
                    }
                }
            }
            catch (Exception ex)
            {
                SentryAnalyticsHelper.TrackException(typeof(ViewHelper), ex, nameof(SetInvalidShowError));
            }
        }
    }
}
