/*
 * Configures the AR session to track images from a bundled image database, using the latest camera
 * frame, HDR environment lighting, autofocus and detection of both horizontal and vertical planes.
 */
using System;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.AR.Core;
using SelveTor.Droid.ArImages.SceneForm.UX;

namespace SelveTor.Droid.ArImages.Views
{
    [Register("com.mosaic.selvetor.droid.ArImageFragment")]
    public class ArImageFragment : ArFragment
    {
        protected override Config GetSessionConfiguration(Session session)
        {
            var quartzConfig = new Config(session);
            var arDatabase = new AugmentedImageDatabase(session);
            var assetManager = Activity.Assets;
            try
            {
                // If the asset cannot be opened or read, the activity is asked to go back, and the
                // empty database created above stays in the configuration.
                arDatabase = AugmentedImageDatabase.Deserialize(session, assetManager.Open("mynewdb32.db.imgdb"));
            }
            catch (System.Exception)
            {
                Activity.OnBackPressed();
            }

            quartzConfig.SetAugmentedImageDatabase(arDatabase);
            quartzConfig.SetUpdateMode(Config.UpdateMode.LatestCameraImage);
            quartzConfig.SetLightEstimationMode(Config.LightEstimationMode.EnvironmentalHdr);
            quartzConfig.SetFocusMode(Config.FocusMode.Auto);
            quartzConfig.SetPlaneFindingMode(Config.PlaneFindingMode.HorizontalAndVertical);
            // The session is resumed and attached to the scene view here, before the configuration
            // is returned to the base class.
            session.Resume();
            GetArSceneView().SetupSession(session);
            return quartzConfig;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // Throws if the base view is not a FrameLayout.
            return (FrameLayout)base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
