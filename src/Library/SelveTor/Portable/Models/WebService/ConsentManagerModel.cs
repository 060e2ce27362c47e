using System.Collections.Generic;

namespace Library.SelveTor.Portable.Models.WebService
{
    /// <summary>
    /// The cookie consent dialog: a first page (accept all, mandatory only, let me choose) and a
    /// second page of categories.
    /// </summary>
    public class ConsentManagerModel
    {
        public Page FirstPage { get; set; }

        public Page SecondPage { get; set; }
    }

    /// <summary>
    /// A consent page. Body may hold one link as "[text](target)".
    /// </summary>
    public class Page
    {
        public string Title { get; set; }

        public string Body { get; set; }

        public string ActionOneLabel { get; set; }

        public string ActionTwoLabel { get; set; }

        public string ActionThreeLabel { get; set; }

        public List<ConsentManagerCategory> Categories { get; set; }
    }

    /// <summary>
    /// A cookie category; mandatory ones (not optional) are always consented.
    /// </summary>
    public class ConsentManagerCategory
    {
        public int ConsentManagerCategoryId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool IsOptional { get; set; }

        /// <summary>
        /// Null until the user (or the stored consent) decides.
        /// </summary>
        public bool? HasConsented { get; set; }
    }
}
