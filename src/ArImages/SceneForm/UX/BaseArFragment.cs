using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.AR.Core;
using Google.AR.Core.Exceptions;
using Google.AR.Sceneform;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    /// <summary>
    /// The app's port of Sceneform's AR fragment: an AR scene view filling the fragment, whose
    /// session is made on the first resume with the subclass's configuration, and a transformation
    /// system for the nodes placed in it. A tap on a detected plane goes to the tap listener.
    /// </summary>
    public abstract class BaseArFragment : Fragment
    {
        public const string ARGUMENT_FULLSCREEN = "fullscreen";

        public interface OnTapArPlaneListener
        {
            void OnTapPlane(HitResult hitResult, Plane plane, MotionEvent motionEvent);
        }

        private ArSceneView arSceneView;
        private TransformationSystem transformationSystem;
        private OnTapArPlaneListener onTapArPlaneListener;
        private bool sessionInitializationFailed;

        public ArSceneView GetArSceneView() => arSceneView;

        public TransformationSystem GetTransformationSystem() => transformationSystem;

        public void SetOnTapArPlaneListener(OnTapArPlaneListener listener)
        {
            onTapArPlaneListener = listener;
        }

        /// <summary>True when the screen cannot work without AR (no session means an error).</summary>
        public abstract bool IsArRequired();

        protected abstract void onArUnavailableException(UnavailableException sessionException);

        protected abstract Config GetSessionConfiguration(Session session);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var frameLayout = new FrameLayout(inflater.Context);
            arSceneView = new ArSceneView(inflater.Context);
            frameLayout.AddView(arSceneView);
            transformationSystem = new TransformationSystem(new FootprintSelectionVisualizer());
            arSceneView.Touch += OnSceneTouch;
            return frameLayout;
        }

        public override void OnResume()
        {
            base.OnResume();
            if (arSceneView.Session == null && !sessionInitializationFailed)
            {
                InitializeSession();
            }
            arSceneView.Resume();
        }

        public override void OnPause()
        {
            base.OnPause();
            arSceneView?.Pause();
        }

        public override void OnDestroy()
        {
            arSceneView?.Destroy();
            base.OnDestroy();
        }

        /// <summary>
        /// A device that cannot run AR reports the reason once through onArUnavailableException
        /// (when AR is required), and the fragment stays without a session.
        /// </summary>
        private void InitializeSession()
        {
            try
            {
                if (IsArRequired() && !ArCoreApk.Instance.CheckAvailability(Activity).IsSupported)
                {
                    throw new UnavailableDeviceNotCompatibleException();
                }
                var session = new Session(Activity);
                session.Configure(GetSessionConfiguration(session));
                arSceneView.SetupSession(session);
            }
            catch (UnavailableException ex)
            {
                sessionInitializationFailed = true;
                onArUnavailableException(ex);
            }
        }

        private void OnSceneTouch(object sender, View.TouchEventArgs e)
        {
            e.Handled = false;
            if (e.Event.Action != MotionEventActions.Up || onTapArPlaneListener == null || arSceneView.ArFrame == null)
            {
                return;
            }
            foreach (var hit in arSceneView.ArFrame.HitTest(e.Event))
            {
                if (hit.Trackable is Plane plane)
                {
                    onTapArPlaneListener.OnTapPlane(hit, plane, e.Event);
                    return;
                }
            }
        }
    }
}
