/*
 * Pairs an integer id with a group header and its child row data.
 */
namespace SelveTor.Droid.JourneyMyHistory
{
    public class TransactionHistoryExpandabeData
    {
        public int Id { get; set; }
        public TransactionExpandableGroupHeader Headers { get; set; }
        public TransactionExpandableListItem DataChild { get; set; }
    }
}
