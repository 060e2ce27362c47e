namespace SelveTor.Droid.Dialogs
{
    /// <summary>
    /// Texts of a confirm dialog: a null title hides the heading.
    /// </summary>
    public class DialogOptions
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string ReleaseHoldActionName { get; set; }
        public string NegativeActionName { get; set; }
    }
}
