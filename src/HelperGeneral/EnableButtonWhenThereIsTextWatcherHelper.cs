/*
 * Implements only AfterTextChanged: after each edit the button is enabled while the text is
 * non-empty and disabled otherwise; the other two callbacks do nothing.
 */
using Android.Text;
using Android.Views;
using Java.Lang;

namespace SelveTor.Droid.HelperGeneral
{
    /// <summary>
    /// Keeps a button enabled only while the watched field holds some text.
    /// </summary>
    public class EnableButtonWhenThereIsTextWatcherHelper : Java.Lang.Object, ITextWatcher
    {
        private readonly View button;

        public EnableButtonWhenThereIsTextWatcherHelper(View button)
        {
            this.button = button;
        }

        public void AfterTextChanged(IEditable s)
        {
            // A null editable counts as empty, so the button is disabled.
            button.Enabled = s != null && s.Length() > 0;
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
        }
    }
}
