using System;

namespace Library.SelveTor.Portable.Models.OtherServices
{
    /// <summary>
    /// A row of the other services list.
    /// </summary>
    public class OtherServicesMenuModel
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public EventHandler ClickEvent { get; set; }
    }
}
