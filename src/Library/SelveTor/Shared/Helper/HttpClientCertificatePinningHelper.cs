/*
 * Builds the HTTP message handler that checks server certificates against fixed public-key pins
 * per host. Each call creates a new pin list and a new handler with caching disabled.
 */
using ModernHttpClient;
using System.Collections.Generic;

namespace Library.SelveTor.Shared.Helper
{
    public static class HttpClientCertificatePinningHelper
    {
		/// <summary>
		/// Each value is a "sha256/" prefix followed by a base64 public-key hash, in the form
		/// TLSConfig pins expect. These constants are shared across the host entries below.
		/// </summary>
		private const string WWWSelveTorPublicKey = "sha256/du6FkDdMcVQ3u8prumAo6t3i3G27uMP2EOhR8R0at/U=";
		private const string ShopSelveTorPublicKey = "sha256/C5+lpZ7tcVwmwQIMcRtPbsQtWLABXhQzejna0wHFr8M=";
		private const string MosaicPublicKey = "sha256/gI1os/q0iEpflxrOfRBVDXqVoWN3Tz7Dav/7IT++THQ=";
		private const string EdmKeyDeliveryPublicKey = "sha256/i7WTqTvh0OioIruIfFR4kMPnBqrS2rdiVPl/s2uC/CY=";
		private const string InternationalDistServicePublicKey = "sha256/du6FkDdMcVQ3u8prumAo6t3i3G27uMP2EOhR8R0at/U=";
		private const string PennyBlackThumbnailPublicKey = "sha256//qK31kX7pz11PB7Jp4cMQOH3sMVh6Se5hb9xGGbjbyI=";

		/// <summary>
		/// These two keys sit together in most host lists, so either certificate is accepted while
		/// one replaces the other.
		/// </summary>
		private const string SelveTorPublicKey = "sha256/fNZ8JI9p2D/C+bsB3LH3rWejY9BGBDeW0JhMOiMfa7A=";
		private const string SelveTor2PublicKey = "sha256/K89VOmb1cJAN3TK6bf4ezAbJGC1mLcG2Dh97dnwr3VQ=";

		/// <summary>
		/// Only the send host lists this key.
		/// </summary>
		private const string SendSelveTorPublicKey = "sha256/Douxi77vs4G+Ib/BogbTFymEYq0QSFXwSgVCaZcI09Q=";
		/// <summary>
		/// The handler returned here is meant to back an HttpClient, so every request through it is
		/// subject to these pins.
		/// </summary>
		public static NativeMessageHandler GetMessageHandler(int timeoutSec = 25)
        {
            // This is passed as the first constructor argument below.
            var useProxyValue = false;
            // Pins is filled once here. The handler reads this config when it is constructed.
            var mTlsConfig = new TLSConfig();
            // A wildcard entry such as "*.selvetor.example" covers subdomains, while the bare
            // domain and named hosts carry their own lists. Several hosts accept more than one key
            // so that either certificate in a rotation is accepted.
            mTlsConfig.Pins = new List<Pin>
            {
                new Pin
                {
                    // The exact www host has its own entry alongside the wildcard entry below. Any
                    // change to accepted keys for the main domain has to be made in both lists.
                    Hostname = "www.selvetor.example",
                    PublicKeys = new[]
                    {
                        WWWSelveTorPublicKey,
						PennyBlackThumbnailPublicKey,
						SelveTorPublicKey,
						SelveTor2PublicKey
                    }
                },
                 new Pin
                {
                    Hostname = "*.selvetor.example",
                    PublicKeys = new[]
                    {
						SelveTorPublicKey,
						SelveTor2PublicKey,
						WWWSelveTorPublicKey,
						PennyBlackThumbnailPublicKey
					}
                },
                new Pin
                {
                    Hostname = "api.selvetornet.example",
                    PublicKeys = new[]
                    {
						SelveTorPublicKey,
						SelveTor2PublicKey,
						WWWSelveTorPublicKey
					}
                },
                new Pin
                {
                    Hostname = "selvetorgroup.example",
                    PublicKeys = new[]
                    {
						SelveTorPublicKey,
						SelveTor2PublicKey,
						WWWSelveTorPublicKey
					}
                },
                new Pin
                {
                    Hostname = "send.selvetor.example",
                    PublicKeys = new[]
                    {
						SendSelveTorPublicKey,
						SelveTorPublicKey,
						SelveTor2PublicKey,
						WWWSelveTorPublicKey
					}
                },
                new Pin
                {
                    Hostname = "shop.selvetor.example",
                    PublicKeys = new[]
                    {
						ShopSelveTorPublicKey,
					}
                },
                new Pin
                {
                    Hostname = "appgateway.vendor.example",
                    PublicKeys = new[]
                    {
						MosaicPublicKey
					}
                },
                new Pin
                {
                    Hostname = "parentgroup.example",
                    PublicKeys = new[]
                    {
						InternationalDistServicePublicKey
					}
                },
                new Pin
                {
                    Hostname = "api-app.selvetor.example",
                    PublicKeys = new string[0]
                },
                new Pin
                {
                    Hostname = "api-app-l.selvetor.example",
                    PublicKeys = new string[0]
                },
                new Pin
                {
                    Hostname = "tags.tiqcdn.com",
                    PublicKeys = new string[0]
                },
                new Pin
                {
                    Hostname = "api.addressy.com",
                    PublicKeys = new string[0]
                },
				new Pin
				{
					Hostname = "*.production.mosaic.example",
					PublicKeys = new[]
					{
						MosaicPublicKey
					}
				},
				new Pin
				{
					Hostname = "*.keydelivery.northeurope.media.azure.net",
					PublicKeys = new[]
					{
						EdmKeyDeliveryPublicKey
					}
				},
				new Pin
				{
					Hostname = "*.keydelivery.westeurope.media.azure.net",
					PublicKeys = new[]
					{
						EdmKeyDeliveryPublicKey
					}
				}
			};

            // DisableCaching is set so responses are not served from the handler's cache.
            return new NativeMessageHandler(useProxyValue, mTlsConfig, null, null) { DisableCaching = true };
        }
    }
}
