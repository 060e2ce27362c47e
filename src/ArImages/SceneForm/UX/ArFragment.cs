/*
 * Hosts an AR scene that always requires AR support, reports when AR cannot start, and places a
 * GLB model on each tapped plane once that model has loaded. Callers configure it through setter
 * methods that store listeners in fields, and lifecycle callbacks read those fields later. Placing
 * a model depends on SetOnTapPlaneGlbModel having started an asynchronous load: the loaded
 * renderable lands in a field and the tap handler reads it, so taps that arrive before the load
 * finishes do nothing. Load failures reach the tap listener through a Java function object.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Annotations;
using Google.AR.Core;
using Google.AR.Core.Exceptions;
using Google.AR.Sceneform;
using Google.AR.Sceneform.Assets;
using Google.AR.Sceneform.Rendering;
using Java.Lang.Reflect;
using Library.SelveTor.Portable.SharedResources;
using SelveTor.Droid.ArStamps.Views;
using SelveTor.Droid.Dialogs;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace SelveTor.Droid.ArImages.SceneForm.UX
{
    [Register("com.mosaic.selvetor.droid.ArFragment")]
    public class ArFragment : BaseArFragment, BaseArFragment.OnTapArPlaneListener
    {
        private ArFragment.OnViewCreatedListener _onViewCreatedListener;
        private ArFragment.OnArUnavailableListener _onArUnavailableListener;
        private global::Google.AR.Sceneform.Rendering.Renderable _onTapRenderable;
        private ArFragment.OnTapModelListener _onTapModelListener;

        /// <summary>
        /// The fullscreen flag travels in the arguments bundle under the base class key, so it is
        /// set before the fragment is attached and is kept when the framework recreates the
        /// fragment.
        /// </summary>
        public static ArFragment NewInstance(bool fullscreen)
        {
            ArFragment arFragment = new ArFragment();
            Bundle bundle = new Bundle();
            bundle.PutBoolean(BaseArFragment.ARGUMENT_FULLSCREEN, fullscreen);
            arFragment.Arguments = bundle;
            return arFragment;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The base call runs first so the scene view exists before the listener receives it.
            base.OnViewCreated(view, savedInstanceState);
            if (_onViewCreatedListener != null)
            {
                ArFragment.OnViewCreatedListener createdListener = _onViewCreatedListener;
                ArSceneView arSceneView = GetArSceneView();
                createdListener.onViewCreated(arSceneView);
            }
        }

        public override bool IsArRequired()
        {
            return true;
        }

        protected override void onArUnavailableException(UnavailableException sessionException)
        {
            // A registered listener takes over completely, and no message is shown in that case.
            if (_onArUnavailableListener != null)
            {
                _onArUnavailableListener.onArUnavailableException(sessionException);
                return;
            }
            // Each known unavailability subtype maps to its own message, and any other exception
            // gets the fallback text.
            string str;
            if (sessionException is UnavailableArcoreNotInstalledException)
                str = StringResource.sceneform_unavailable_arcore_not_installed;
            else if (sessionException is UnavailableApkTooOldException)
                str = StringResource.sceneform_unavailable_apk_too_old;
            else if (sessionException is UnavailableSdkTooOldException)
                str = StringResource.sceneform_unavailable_sdk_too_old;
            else if (sessionException is UnavailableDeviceNotCompatibleException)
                str = StringResource.sceneform_unavailable_device_not_compatible;
            else
                str = StringResource.sceneform_failed_to_create_ar_session;
            // A fragment that is no longer attached has no activity, so no dialog is shown.
            if (Activity == null)
                return;
            TooltipDialog.Show(Activity, StringResource.oops, str, null, null);
        }

        public void setOnViewCreatedListener(ArFragment.OnViewCreatedListener onViewCreatedListener)
        {
            _onViewCreatedListener = onViewCreatedListener;
        }

        public void setOnArUnavailableListener(
            [Nullable] ArFragment.OnArUnavailableListener onArUnavailableListener)
        {
            _onArUnavailableListener = onArUnavailableListener;
        }

        public void SetOnTapPlaneGlbModel(string glbSource)
        {
            SetOnTapPlaneGlbModel(glbSource, null);
        }

        /// <summary>
        /// The Builder's setSource overload is found by reflection using the Callable-typed
        /// overload; when it cannot be found, no model is loaded and no tap listener is registered.
        /// The listener hears of each model placed by a tap and of a model that fails to load.
        /// </summary>
        public void SetOnTapPlaneGlbModel(string glbSource, ArFragment.OnTapModelListener listener)
        {
            // The listener is stored before the reflection lookup, so it is replaced even when no
            // model ends up loading.
            _onTapModelListener = listener;
            ModelRenderable.Builder builder = ModelRenderable.InvokeBuilder();

            // The GLB is described as a source read from the parsed URI string, using the hosting
            // activity as context.
            RenderableSource glbRenderableSource = RenderableSource.InvokeBuilder()
                .SetSource(Activity, Android.Net.Uri.Parse(glbSource), RenderableSource.SourceType.Glb)
                .Build();
            Method method = builder.FindSetSourceMethod(true);
            if (method == null)
                return;
            method.Invoke(builder, Activity, glbRenderableSource);
            // Building is asynchronous. On success the renderable is stored for OnTapPlane, and on
            // failure the error goes to the listener.
            builder
                .Build()
                .ThenAccept(new MaterialConsumer<ModelRenderable>(renderable => _onTapRenderable = renderable))
                .Exceptionally(new ModelErrorFunction(listener));
            // The tap listener is registered at once, before the load finishes; OnTapPlane ignores
            // taps until the renderable is set.
            SetOnTapArPlaneListener(this);
        }

        public void OnTapPlane(HitResult hitResult, Google.AR.Core.Plane plane, MotionEvent motionEvent)
        {
            // No model has loaded yet, or loading failed, so the tap is ignored.
            if (_onTapRenderable == null)
                return;
            // An anchor created at the hit pose keeps the model fixed to that spot. The
            // transformable node under it lets gestures move, scale and rotate the model, and
            // selecting the node makes it the current gesture target.
            AnchorNode anchorNode = new AnchorNode(hitResult.CreateAnchor());
            anchorNode.SetParent(GetArSceneView().Scene);
            TransformableNode transformableNode = new TransformableNode(GetTransformationSystem());
            transformableNode.SetParent(anchorNode);
            transformableNode.Renderable = _onTapRenderable;
            transformableNode.Select();
            // The listener receives the renderable instance created for the new node, once for
            // each placed model.
            _onTapModelListener?.onModelAdded(transformableNode.RenderableInstance);
        }

        protected override Config GetSessionConfiguration(Session session)
        {
            // Returns a default configuration with no changes; subclasses override this to add
            // images and modes.
            return new Config(session);
        }

        /// <summary>
        /// Hands a failed model load to the listener.
        /// </summary>
        private sealed class ModelErrorFunction : Object, Java.Util.Functions.IFunction
        {
            private readonly ArFragment.OnTapModelListener _listener;

            public ModelErrorFunction(ArFragment.OnTapModelListener listener)
            {
                _listener = listener;
            }

            /// <summary>
            /// Wraps the Java throwable in an AggregateException for the listener; the returned
            /// null becomes the future's value after a failure.
            /// </summary>
            public Object Apply(Object throwable)
            {
                _listener?.onModelError(new AggregateException(throwable.JavaCast<Java.Lang.Throwable>()));
                return null;
            }
        }

        public interface OnArUnavailableListener
        {
            void onArUnavailableException(UnavailableException exception);
        }

        public interface OnTapModelListener
        {
            void onModelAdded(RenderableInstance renderableInstance);

            void onModelError(AggregateException exception);
        }

        public interface OnViewCreatedListener
        {
            void onViewCreated(ArSceneView arSceneView);
        }
    }
}
