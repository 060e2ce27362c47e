namespace Library.SelveTor.Portable.Models.Login
{
    /// <summary>
    /// Body of a guest token request: the device and the scope of the token. Each kind of guest
    /// token has its own subclass, so a token only opens the API it was asked for.
    /// </summary>
    public abstract class AnonLoginRequestModel
    {
        public string DeviceId { get; set; }
        public abstract string Scope { get; }
    }

    public class AnonTrackingModel : AnonLoginRequestModel
    {
        public override string Scope => "tracking";
    }

    public class AnonHmpoModel : AnonLoginRequestModel
    {
        public override string Scope => "hmpo";
    }

    public class AnonSenderLogoModel : AnonLoginRequestModel
    {
        public override string Scope => "senderlogo";
    }

    public class AnonStampValidateModel : AnonLoginRequestModel
    {
        public override string Scope => "stampvalidate";
    }

    public class AnonPennyBlackModel : AnonLoginRequestModel
    {
        public override string Scope => "pennyblack";
    }

    public class AnonRedeliveryModel : AnonLoginRequestModel
    {
        public override string Scope => "redelivery";
    }

    public class AnonRedeliveryOptionsModel : AnonLoginRequestModel
    {
        public override string Scope => "redeliveryoptions";
    }
}
