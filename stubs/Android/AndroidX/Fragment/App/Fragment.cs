// Stand-in for AndroidX Fragment: Fragment, moved through its lifecycle by its FragmentManager as its host moves
// (attach/create, view into the container and laid out, start, resume, and back down).
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Lifecycle;
using LifecycleState = AndroidX.Lifecycle.Lifecycle.State;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, ILifecycleOwner, IViewModelStoreOwner, IActivityResultCaller
    {
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;

        internal int State;
        internal FragmentManager Manager;
        internal bool Removing;
        private readonly LifecycleRegistry lifecycle = new();
        private ViewOwner viewOwner;
        private FragmentManager childManager;
        private ViewModelStore viewModelStore;

        public Fragment() { }

        public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        public int Id { get; internal set; }

        public View View { get; private set; }

        public FragmentActivity Activity => Manager?.Activity;

        public Context Context => Activity;

        public Fragment ParentFragment => Manager?.Parent;

        public FragmentManager ChildFragmentManager => childManager ??= new FragmentManager(this);

        public LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());

        public Android.Content.Res.Resources Resources => RequireContext().Resources;

        public AndroidX.Lifecycle.Lifecycle Lifecycle => lifecycle;

        /// <summary>State is saved only before a recreation, which this device never does.</summary>
        public bool IsStateSaved => false;

        /// <summary>The lifecycle of the fragment's view: from OnViewCreated to OnDestroyView.</summary>
        public ILifecycleOwner ViewLifecycleOwner => viewOwner ?? throw new Java.Lang.IllegalStateException("Can't access the Fragment View's LifecycleOwner when getView() is null");

        public ViewModelStore ViewModelStore => viewModelStore ??= new ViewModelStore();

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");

        internal Context RequireContext() => RequireActivity();

        /// <summary>
        /// Works at any state here, while AndroidX throws IllegalStateException once the fragment
        /// is past CREATED.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback) =>
            new ActivityResultLauncher(contract, callback);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        /// <summary>Moves the fragment one step at a time to the target state, children following.</summary>
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case Initializing:
                        OnCreate(null);
                        State = Created;
                        lifecycle.MoveTo(LifecycleState.Created);
                        break;
                    case Created:
                        CreateView();
                        State = ViewCreated;
                        break;
                    case ViewCreated:
                        OnStart();
                        State = Started;
                        lifecycle.MoveTo(LifecycleState.Started);
                        viewOwner?.Registry.MoveTo(LifecycleState.Started);
                        break;
                    default:
                        OnResume();
                        State = Resumed;
                        lifecycle.MoveTo(LifecycleState.Resumed);
                        viewOwner?.Registry.MoveTo(LifecycleState.Resumed);
                        break;
                }
                childManager?.Dispatch();
            }
            while (State > target)
            {
                childManager?.Dispatch(Math.Max(State - 1, Initializing));
                switch (State)
                {
                    case Resumed:
                        viewOwner?.Registry.MoveTo(LifecycleState.Started);
                        lifecycle.MoveTo(LifecycleState.Started);
                        OnPause();
                        State = Started;
                        break;
                    case Started:
                        viewOwner?.Registry.MoveTo(LifecycleState.Created);
                        lifecycle.MoveTo(LifecycleState.Created);
                        OnStop();
                        State = ViewCreated;
                        break;
                    case ViewCreated:
                        viewOwner?.Registry.MoveTo(LifecycleState.Destroyed);
                        viewOwner = null;
                        OnDestroyView();
                        ViewDestroyed();
                        (View?.Parent as ViewGroup)?.RemoveView(View);
                        View = null;
                        State = Created;
                        break;
                    default:
                        lifecycle.MoveTo(LifecycleState.Destroyed);
                        OnDestroy();
                        // The store is cleared on every destroy here, while AndroidX keeps it when
                        // the activity is changing configuration.
                        viewModelStore?.Clear();
                        State = Initializing;
                        break;
                }
            }
        }

        private void CreateView()
        {
            PrepareView();
            var container = Id != 0 ? Manager.FindContainer(Id) : null;
            var view = OnCreateView(LayoutInflater, container, null);
            if (view != null)
            {
                View = view;
                viewOwner = new ViewOwner();
                viewOwner.Registry.MoveTo(LifecycleState.Created);
                if (container != null && view.Parent == null)
                {
                    container.AddView(view);
                    view.LayOutUnsized();
                }
                OnViewCreated(view, null);
            }
            ViewReady();
        }

        /// <summary>For dialog fragments: make the dialog before the view.</summary>
        internal virtual void PrepareView() { }

        /// <summary>For dialog fragments: the view exists (build the dialog around it).</summary>
        internal virtual void ViewReady() { }

        /// <summary>For dialog fragments: the dialog goes with the view.</summary>
        internal virtual void ViewDestroyed() { }

        private sealed class ViewOwner : Java.Lang.Object, ILifecycleOwner
        {
            public readonly LifecycleRegistry Registry = new();

            public AndroidX.Lifecycle.Lifecycle Lifecycle => Registry;
        }
    }
}
