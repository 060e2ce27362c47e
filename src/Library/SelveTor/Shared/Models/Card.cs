namespace Library.SelveTor.Shared.Models
{
    /// <summary>
    /// A card of a menu list.
    /// </summary>
    public class Card
    {
        public string Description { get; set; }
    }
}
