// Stand-in for Play services' Mobile Vision (camera text recognition): while a camera source runs, the stand-in
// device's `scan <text>` is read as one text block and handed to the detector's processor.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Gms.Vision
{
    public enum CameraFacing
    {
        Back = 0,
        Front = 1,
    }

    public abstract class Detector : Java.Lang.Object
    {
        private IProcessor processor;

        public interface IProcessor
        {
            void ReceiveDetections(Detections detections);

            void Release();
        }

        /// <summary>
        /// This is always true in this stub, while in Play services it stays false until the
        /// detector's native dependencies are available.
        /// </summary>
        public virtual bool IsOperational => true;

        public void SetProcessor(IProcessor value) => processor = value;

        public virtual void Release() => processor?.Release();

        internal abstract Java.Lang.Object Detect(string text);

        internal void Read(string text)
        {
            var items = new SparseArray();
            items.Put(0, Detect(text));
            processor?.ReceiveDetections(new Detections(items));
        }

        public class Detections : Java.Lang.Object
        {
            internal Detections(SparseArray items)
            {
                DetectedItems = items;
            }

            public SparseArray DetectedItems { get; }
        }
    }

    public class CameraSource : Java.Lang.Object
    {
        private static readonly List<CameraSource> Running = new();
        private readonly Detector detector;

        private CameraSource(Detector detector, CameraFacing facing)
        {
            this.detector = detector;
            Facing = facing;
        }

        public CameraFacing Facing { get; }

        /// <summary>
        /// The surface holder is ignored here and nothing can fail, while the library opens the
        /// camera and throws IOException when it cannot.
        /// </summary>
        public CameraSource Start(ISurfaceHolder surfaceHolder)
        {
            Running.Remove(this);
            Running.Add(this);
            return this;
        }

        public void Stop() => Running.Remove(this);

        public void Release() => Running.Remove(this);

        /// <summary>The camera sees text: the newest running camera's detector reads it. False when no camera runs.</summary>
        public static bool Deliver(string text)
        {
            var source = Running.LastOrDefault();
            if (source == null)
            {
                return false;
            }
            source.detector.Read(text);
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Detector detector;
            private CameraFacing facing;

            public Builder(Context context, Detector detector)
            {
                this.detector = detector;
            }

            public Builder SetFacing(CameraFacing value)
            {
                facing = value;
                return this;
            }

            /// <summary>
            /// The setting is ignored in this stub.
            /// </summary>
            public Builder SetAutoFocusEnabled(bool enabled) => this;

            public CameraSource Build() => new(detector, facing);
        }
    }
}

namespace Android.Gms.Vision.Texts
{
    public class TextBlock : Java.Lang.Object
    {
        internal TextBlock(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class TextRecognizer : Detector
    {
        internal override Java.Lang.Object Detect(string text) => new TextBlock(text);

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) { }

            public TextRecognizer Build() => new();
        }
    }
}
