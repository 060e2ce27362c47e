namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Outcomes of a stamp check, named by the server's codes: I0V1 genuine, E0V2 the barcode
    /// could not be read, E0V3 not recognised (may be counterfeit), E0V4 already used.
    /// </summary>
    public enum StampValidateResult
    {
        Unknown,
        I0V1,
        E0V2,
        E0V3,
        E0V4
    }
}
