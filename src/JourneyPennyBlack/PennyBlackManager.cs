/*
 * A lazily created singleton that gives PennyBlackManagerBase the shared HttpClient from
 * HttpClientHelper and a new KeyChainHelper on each call.
 */
using System.Net.Http;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.PennyBlack;
using SelveTor.Droid.HelperGeneral;

namespace SelveTor.Droid.JourneyPennyBlack;

public class PennyBlackManager : PennyBlackManagerBase
{
    private static PennyBlackManager instance;

	public static PennyBlackManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new PennyBlackManager();
			}
			return instance;
		}
	}

    public override HttpClient GetHttpClient()
    {
	    return HttpClientHelper.Instance;
    }

    public override KeyChainHelper GetKeyChainHelper()
    {
	    return new KeyChainHelper();
    }
}
