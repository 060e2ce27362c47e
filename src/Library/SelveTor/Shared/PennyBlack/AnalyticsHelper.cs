/*
 * Builds the event payloads for video and barcode analytics. Each factory returns a new EventData
 * with a fixed title and a single VideoID entry.
 */
using System.Collections.Generic;
using Tealium.Common;

namespace Library.SelveTor.Shared.PennyBlack
{
    public class AnalyticsHelper
    {
        public static EventData CreateSenderViewedVideoData(string videoId, string videoTitle)
        {
            var data = new EventData()
            {
                Title = "SenderViewedVideo",
                Data = new Dictionary<string, string>() { { "VideoID", videoId + "#" + videoTitle } }
            };
            return data;
        }

        public static EventData CreateSenderAbortedSendData(string videoId, string videoTitle)
        {
            var data = new EventData()
            {
                Title = "SenderAbortedSend",
                Data = new Dictionary<string, string>() { { "VideoID", videoId + "#" + videoTitle } }
            };
            return data;
        }

        public static EventData CreateReceiverViewedVideoData(string videoId, string videoTitle)
        {
            var data = new EventData()
            {
                Title = "ReceiverViewedVideo",
                Data = new Dictionary<string, string>() { { "VideoID", videoId + "#" + videoTitle } }
            };
            return data;
        }

        public static EventData CreateWrongBarcodeScannedData()
        {
            var data = new EventData()
            {
                Title = "WrongBarcodeScanned",
                Data = new Dictionary<string, string>() { { "VideoID", "#N/A" } }
            };
            return data;
        }

        public static EventData CreateDefaultVideoViewed(string videoId, string videoTitle)
        {
            var data = new EventData()
            {
                Title = "DefaultVideoViewed",
                Data = new Dictionary<string, string>() { { "VideoID", videoId + "#" + videoTitle } }
            };
            return data;
        }
    }
}
