/*
 * Input filter that removes every character listed in its constructor string from newly entered
 * text. First it lets SpaceDoubleTapDetector restore a character that the keyboard's
 * double-space-to-full-stop shortcut deleted. The detector keeps its state across calls inside one
 * filter instance, so it follows the edit sequence of the field that the instance is attached to.
 * FilterFormatted returns null, which tells Android to keep the input as typed, unless the
 * detector rewrote the text or a character was removed.
 */
using Android.Text;
using Java.Lang;
using System.Linq;

namespace SelveTor.Droid.General.Filters
{
    public class InputFilterChars : Java.Lang.Object, IInputFilter
    {
        private readonly string _filteredChars;
        /// <summary>
        /// Holds state between keystrokes, so it has to see every edit of the field in order.
        /// </summary>
        private SpaceDoubleTapDetector spaceDoubleTapDetector = new SpaceDoubleTapDetector();

        public InputFilterChars(string filteredChars)
        {
            _filteredChars = filteredChars;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            var result = string.Empty;
            bool isSourceFixed = spaceDoubleTapDetector.TryFixSource(source, dest, dstart, out ICharSequence fixedSource);

            var sourceCharArray = fixedSource.ToArray();
            // Example: with filteredChars <> and source a<b, the result is ab, and the replacement
            // is returned because a character was dropped.
            for (var i = 0; i < sourceCharArray.Length; i++)
            {
                if (!_filteredChars.Contains(sourceCharArray[i]))
                {
                    result = $"{result}{sourceCharArray[i]}";
                }
                else
                {
                    isSourceFixed = true;
                }
            }

            if (isSourceFixed)
            {
                return new Android.Text.SpannableStringBuilder(result);
            }

            // Null means Android accepts the original source unchanged.
            return null;
        }
    }

    /// <summary>
    /// Workaround: input filter intermittently prevents symbol "." input on Android
    /// Allows to override dissallowed symbol(".") input with
    /// previously deleted NOTDISPLAYED symbol, if the "." is preceded by double space.
    /// I.e. " .. qwer" -> " " + "." + insert(" " |NOTDISPLAYED|) + "." => " . . qwer"
    /// </summary>
    public class SpaceDoubleTapDetector
    {
        /// <summary>
        /// previousStep and position track the sequence of space, then delete, then full stop;
        /// lastDeletedCharacter is the character removed in the delete step.
        /// </summary>
        private SpaceDoubleTapStep previousStep;
        private int position;
        private char lastDeletedCharacter;

        /// <summary>
        /// Returns true if replaced source value and populates fixedSource with new value.
        /// </summary>
        public bool TryFixSource(ICharSequence source, ISpanned dest, int dstart, out ICharSequence fixedSource)
        {
            string sourceValue = source.ToString();
            bool didReplace = false;

            switch (sourceValue)
            {
                // A typed space starts a new sequence at its insertion index.
                case " ":
                    previousStep = SpaceDoubleTapStep.FirstSpace;
                    position = dstart;
                    break;
                case "":
                    // An empty source is a deletion. It counts only right after a space, only when
                    // it removes the character just before that space's index, and not while the
                    // remembered character is a space. Example: a space typed at index 4 sets
                    // position 4; a delete at dstart 3 moves position to 3 and remembers dest[3].
                    if (previousStep == SpaceDoubleTapStep.FirstSpace
                        && lastDeletedCharacter != ' '
                        && position == dstart + 1)
                    {
                        previousStep = SpaceDoubleTapStep.Backspace;
                        position--;
                        lastDeletedCharacter = dest.CharAt(position);
                    }
                    break;
                case ".":
                    // A full stop inserted where the deleted character was gets that character
                    // prepended, e.g. at dstart 3 the source becomes dest[3] followed by the full
                    // stop.
                    if (previousStep == SpaceDoubleTapStep.Backspace && position == dstart)
                    {
                        previousStep = SpaceDoubleTapStep.Fullstop;
                        sourceValue = $"{lastDeletedCharacter}{sourceValue ?? null}";
                        didReplace = true;
                    }

                    break;
                default:
                    // Any other input resets the sequence.
                    previousStep = SpaceDoubleTapStep.None;
                    break;
            }

            fixedSource = new Android.Text.SpannableStringBuilder(sourceValue);
            return didReplace;
        }

        private enum SpaceDoubleTapStep
        {
            None,
            FirstSpace,
            Backspace,
            Fullstop
        }
    }
}
