/*
 * Holds the to and from addresses and the list of actions for an expanded transaction row.
 */
using System.Collections.Generic;
using Java.Lang;
using Library.SelveTor.Portable.Models.WebService;

namespace SelveTor.Droid.JourneyMyHistory
{
    public class TransactionExpandableListItem : Java.Lang.Object
    {
        public string AddressTo { get; set; }
        public string AddressFrom { get; set; }
        public List<ExpandableAction> Actions { get; set; }
    }
}
