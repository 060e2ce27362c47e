/*
 * An immutable row for an address search result, holding an id, the display text, and whether it
 * stands for a group of addresses.
 */
namespace Library.SelveTor.Shared.Registration
{
    public class AddressListItemModel
    {
        public string Id { get; }
        public string Value { get; }
        public bool IsGrouped { get; }

        public AddressListItemModel(string id, string value, bool isGrouped)
        {
            Id = id;
            Value = value;
            IsGrouped = isGrouped;
        }
    }
}
