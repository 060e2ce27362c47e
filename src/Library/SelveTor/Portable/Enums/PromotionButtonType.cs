namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Button styles of a promotion card.
    /// </summary>
    public enum PromotionButtonType
    {
        RMButtonPrimary,
        RMButtonSecondary,
        RMButtonTertiary
    }
}
