using System;
using Android.App;
using AndroidX.RecyclerView.Widget;

namespace SelveTor.Droid.RecycleView.Adapter.Base
{
    /// <summary>
    /// Base of the app's list adapters: the activity they show in, and a handler their view
    /// holders raise to ask the screen to close the keyboard.
    /// </summary>
    public abstract class RecyclerViewAdapterBase : RecyclerView.Adapter
    {
        protected Activity activity;

        public EventHandler HideKeyboardHandler;
    }
}
