// Stand-in for android.speech.tts, which the app imports but calls nothing from.
namespace Android.Speech.Tts
{
    public class TextToSpeech : Java.Lang.Object
    {
    }
}
