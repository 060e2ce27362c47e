// Stand-in for ARCore (Google.AR.Core): a supported device whose camera recognises an augmented image only when
// the stand-in device says `ar-image <name>` (StandIn.Sensors.ArImage).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;

namespace Google.AR.Core
{
    public enum TrackingState
    {
        Tracking,
        Paused,
        Stopped,
    }

    public sealed class ArCoreApk : Java.Lang.Object
    {
        public static ArCoreApk Instance { get; } = new();

        /// <summary>
        /// Here every device is reported as supported with ARCore installed; ARCore checks the
        /// actual device and installation.
        /// </summary>
        public Availability CheckAvailability(Context context) => Availability.SupportedInstalled;

        public sealed class Availability : Java.Lang.Object
        {
            public static readonly Availability SupportedInstalled = new(true);
            public static readonly Availability UnsupportedDeviceNotCapable = new(false);

            private Availability(bool supported)
            {
                IsSupported = supported;
            }

            public bool IsSupported { get; }

            public bool IsUnsupported => !IsSupported;
        }
    }

    public sealed class Pose : Java.Lang.Object
    {
        public static readonly Pose Identity = new(0, 0, 0);

        public Pose(float tx, float ty, float tz)
        {
            Tx = tx;
            Ty = ty;
            Tz = tz;
        }

        public float Tx { get; }

        public float Ty { get; }

        public float Tz { get; }
    }

    public class Anchor : Java.Lang.Object
    {
        internal Anchor(Pose pose)
        {
            Pose = pose;
        }

        public Pose Pose { get; }

        public TrackingState TrackingState { get; private set; } = TrackingState.Tracking;

        public void Detach() => TrackingState = TrackingState.Stopped;
    }

    public abstract class Trackable : Java.Lang.Object
    {
        public TrackingState TrackingState { get; internal set; } = TrackingState.Tracking;

        public Anchor CreateAnchor(Pose pose) => new(pose);
    }

    public class Plane : Trackable
    {
    }

    public class AugmentedImage : Trackable
    {
        internal AugmentedImage(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public string Name { get; }

        public int Index { get; }

        /// <summary>
        /// The pose and size are fixed here, while ARCore estimates them from the camera image.
        /// </summary>
        public Pose CenterPose => Pose.Identity;

        public float ExtentX => 0.1f;

        public float ExtentZ => 0.1f;
    }

    public class HitResult : Java.Lang.Object
    {
        internal HitResult(Trackable trackable, Pose pose)
        {
            Trackable = trackable;
            HitPose = pose;
        }

        public Trackable Trackable { get; }

        public Pose HitPose { get; }

        public float Distance => 1f;

        public Anchor CreateAnchor() => new(HitPose);
    }

    /// <summary>The images a session can recognise; one deserialised from the app's (placeholder) asset recognises any name.</summary>
    public class AugmentedImageDatabase : Java.Lang.Object
    {
        private readonly List<string> names = new();
        private bool anyName;

        public AugmentedImageDatabase(Session session) { }

        public int NumImages => names.Count;

        public static AugmentedImageDatabase Deserialize(Session session, Stream inputStream)
        {
            // ARCore reads a binary image database. This stub reads the stream as UTF-8 text,
            // takes each nonblank line without control characters as a name, and also matches any
            // other name.
            using var reader = new StreamReader(inputStream ?? throw new Java.Lang.IllegalStateException("no database"), Encoding.UTF8);
            var db = new AugmentedImageDatabase(session) { anyName = true };
            db.names.AddRange(reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l.All(c => !char.IsControl(c))));
            return db;
        }

        public int AddImage(string name, global::Android.Graphics.Bitmap bitmap)
        {
            // The bitmap is ignored here; ARCore extracts image features from it and can reject
            // it.
            names.Add(name);
            return names.Count - 1;
        }

        /// <summary>
        /// Example: with names a and b, b gives 1. A name c gives 2 for a deserialised database,
        /// but -1 for one built only with AddImage.
        /// </summary>
        internal int IndexOf(string name) => names.IndexOf(name) is int i && i >= 0 ? i : anyName ? names.Count : -1;
    }

    public class Config : Java.Lang.Object
    {
        public enum UpdateMode
        {
            Blocking,
            LatestCameraImage,
        }

        public enum LightEstimationMode
        {
            Disabled,
            AmbientIntensity,
            EnvironmentalHdr,
        }

        public enum FocusMode
        {
            Fixed,
            Auto,
        }

        public enum PlaneFindingMode
        {
            Disabled,
            Horizontal,
            Vertical,
            HorizontalAndVertical,
        }

        public Config(Session session) { }

        public AugmentedImageDatabase AugmentedImageDatabase { get; private set; }

        public UpdateMode Update { get; private set; } = UpdateMode.Blocking;

        public LightEstimationMode LightEstimation { get; private set; } = LightEstimationMode.AmbientIntensity;

        public FocusMode Focus { get; private set; } = FocusMode.Fixed;

        public PlaneFindingMode PlaneFinding { get; private set; } = PlaneFindingMode.Horizontal;

        public Config SetAugmentedImageDatabase(AugmentedImageDatabase database)
        {
            AugmentedImageDatabase = database;
            return this;
        }

        public Config SetUpdateMode(UpdateMode mode)
        {
            Update = mode;
            return this;
        }

        public Config SetLightEstimationMode(LightEstimationMode mode)
        {
            LightEstimation = mode;
            return this;
        }

        public Config SetFocusMode(FocusMode mode)
        {
            Focus = mode;
            return this;
        }

        public Config SetPlaneFindingMode(PlaneFindingMode mode)
        {
            PlaneFinding = mode;
            return this;
        }
    }

    public class Frame : Java.Lang.Object
    {
        private readonly List<Trackable> updated;

        internal Frame(long timestamp, IEnumerable<Trackable> updated)
        {
            Timestamp = timestamp;
            this.updated = updated.ToList();
        }

        public long Timestamp { get; }

        public ICollection GetUpdatedTrackables(Java.Lang.Class filterType) => updated.Where(t => filterType == null || filterType.Type.IsInstanceOfType(t)).ToList();

        /// <summary>
        /// This is always empty here; ARCore returns hits against tracked planes and points.
        /// </summary>
        public IList<HitResult> HitTest(global::Android.Views.MotionEvent motionEvent) => new List<HitResult>();
    }

    public class Session : Java.Lang.Object
    {
        private readonly List<AugmentedImage> images = new();

        public Session(Context context) { }

        public Config Config { get; private set; }

        public bool IsResumed { get; private set; }

        public void Configure(Config config) => Config = config;

        public void Resume() => IsResumed = true;

        public void Pause() => IsResumed = false;

        public void Close() => IsResumed = false;

        public ICollection GetAllTrackables(Java.Lang.Class filterType) => images.Where(t => filterType == null || filterType.Type.IsInstanceOfType(t)).ToList();

        /// <summary>The camera sees the named image: a frame that updates it (null when the database does not know it).</summary>
        internal Frame See(string name)
        {
            int index = Config?.AugmentedImageDatabase?.IndexOf(name) ?? -1;
            if (!IsResumed || index < 0)
            {
                return null;
            }
            var image = images.FirstOrDefault(i => i.Name == name);
            if (image == null)
            {
                images.Add(image = new AugmentedImage(name, index));
            }
            image.TrackingState = TrackingState.Tracking;
            return new Frame(StandIn.MainLoop.Now * 1000000, new Trackable[] { image });
        }
    }
}
