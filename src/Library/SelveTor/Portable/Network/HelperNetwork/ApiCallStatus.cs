namespace Library.SelveTor.Portable.Network.HelperNetwork
{
    /// <summary>
    /// Progress of an API call as services report it; screens name the same states in two ways.
    /// </summary>
    public enum ApiCallStatus
    {
        Start = 1,
        Success,
        Failed,
        Started = Start,
        InProgress = Start,
        Ongoing = Start,
        Complete = Success
    }
}
