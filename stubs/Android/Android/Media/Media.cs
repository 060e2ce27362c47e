// Stand-in for android.media: EXIF orientation of pictures (the stand-in's files carry none) and the beep tone.

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        public ExifInterface(System.IO.Stream inputStream) { }

        public ExifInterface(string filename) { }

        /// <summary>
        /// Always returns defaultValue because no file is read; Android returns the file's tag
        /// value.
        /// </summary>
        public virtual int GetAttributeInt(string tag, int defaultValue) => defaultValue;
    }

    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }

    public enum Tone
    {
        PropBeep = 24,
        PropAck = 25,
    }

    public class ToneGenerator : Java.Lang.Object
    {
        public ToneGenerator(Stream streamType, int volume) { }

        public virtual bool StartTone(Tone toneType) => true;
    }
}
