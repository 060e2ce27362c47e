/*
 * Unit checks for stamp rules, followed by guest allowance checks that need storage. Barcode rows
 * run text through the parser and check its normalised code and fields alongside the
 * classification helpers. Format rows require the validator and the parser to agree, so a string
 * one accepts must yield a parsed result from the other. Other rows read stamp-check result codes
 * and decide whether the sender landing page would have no buttons for given settings. The
 * allowance class resets the data directory for each test because its counters are stored, and its
 * Device collection keeps it from running in parallel with other classes in that collection.
 */
using System;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils.Barcode;
using Library.SelveTor.Portable.Utils.PennyBlack;
using Library.SelveTor.Shared.SqlLite;

namespace SelveTor.Tests
{
    /// <summary>
    /// The rules the stamp journeys rest on: reading a stamp's barcode, which stamps play videos or
    /// can be upgraded, what a stamp check's code means, and the guests' daily allowances.
    /// </summary>
    public class StampsRulesTests
    {
        /// <summary>
        /// The parser is expected to drop spaces, uppercase the text and ignore anything after the
        /// stamp code. The two digits after the three-letter prefix are the information type and
        /// the next three characters are the product. Types 62 and 63 count as barcoded stamps but
        /// 61 does not, and only 63 sets the new-type flag.
        /// </summary>
        [Theory]
        [InlineData("JGB 62 1ST 000000000101", "JGB621ST000000000101", "62", "1ST", true, false, false)]
        [InlineData("jgb62sd1000000000301 extra", "JGB62SD1000000000301", "62", "SD1", true, true, false)]
        [InlineData("JGB631ST000000000401", "JGB631ST000000000401", "63", "1ST", true, false, true)]
        [InlineData("JGB612ND000000000201", "JGB612ND000000000201", "61", "2ND", false, false, false)]
        public void Stamp_barcode_is_read(string text, string code, string informationType, string product, bool barcodedStamp, bool serviceStamp, bool newEib)
        {
            var parser = PBBarcodeHelper.GetDataFromBarcode(text);
            Assert.Equal((code, informationType, product), (parser.Barcode, parser.InformationTypeId, parser.ProductCode));
            Assert.Equal(barcodedStamp, PBBarcodeHelper.IsPennyBlackStamp(parser));
            Assert.Equal(serviceStamp, PBBarcodeHelper.IsAnyServiceStamp(parser));
            Assert.Equal(newEib, parser.NewEIBBarcodeInformationTypeID);
        }

        /// <summary>
        /// Spaces are allowed, while a number that is too short or a code of another shape is
        /// rejected. Empty or null input must give false and no parsed result rather than throw.
        /// </summary>
        [Theory]
        [InlineData("JGB 61 2ND 000000000201", true)]
        [InlineData("JGB002ND000000000299", true)]
        [InlineData("JGB621ST0000001", false)]
        [InlineData("AB123456785GB", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void Stamp_format(string barcode, bool valid)
        {
            Assert.Equal(valid, BarcodeHelper.IsStampFormatValid(barcode));
            Assert.Equal(valid, PBBarcodeHelper.GetDataFromBarcode(barcode) != null);
        }

        /// <summary>
        /// Codes match regardless of case, and an unlisted, empty or null code maps to Unknown.
        /// </summary>
        [Theory]
        [InlineData("I0V1", StampValidateResult.I0V1)]
        [InlineData("e0v3", StampValidateResult.E0V3)]
        [InlineData("E0V4", StampValidateResult.E0V4)]
        [InlineData("E0V9", StampValidateResult.Unknown)]
        [InlineData("", StampValidateResult.Unknown)]
        [InlineData(null, StampValidateResult.Unknown)]
        public void Stamp_check_code_is_read(string code, StampValidateResult result) => Assert.Equal(result, new StampVerifyInformation { Code = code }.Result);

        /// <summary>
        /// Missing options leave buttons in place. Both options off, or only upgrade on for a plain
        /// stamp, leaves no buttons. Upgrade on for a service stamp, or video on, gives buttons.
        /// </summary>
        [Theory]
        [InlineData(null, null, "JGB621ST000000000101", false)]
        [InlineData(false, false, "JGB621ST000000000101", true)]
        [InlineData(false, true, "JGB621ST000000000101", true)]
        [InlineData(false, true, "JGB62SD1000000000301", false)]
        [InlineData(true, false, "JGB62SD1000000000301", false)]
        public void Sender_landing_page_has_buttons(bool? addVideoActive, bool? upgradeActive, string barcode, bool noButtons)
        {
            var manager = new Manager();
            // A null option is built differently from an inactive one, and the first row shows
            // that null options don't empty the page.
            manager.Init(new PennyBlackSettings
            {
                AddVideoMessageOption = addVideoActive == null ? null : new AddVideoMessageOption { IsActive = addVideoActive.Value },
                UpgradeToSundayDeliveryOption = upgradeActive == null ? null : new UpgradeToSundayDeliveryOption { IsActive = upgradeActive.Value }
            }, true);
            Assert.Equal(noButtons, manager.PennyBlackLandingPageWouldHaveNoButtons(PBBarcodeHelper.GetDataFromBarcode(barcode)));
        }

        /// <summary>
        /// Only makes the abstract base constructible; both overrides return null, and the checks
        /// here are expected to run without them.
        /// </summary>
        private sealed class Manager : Library.SelveTor.Shared.PennyBlack.PennyBlackManagerBase
        {
            public override System.Net.Http.HttpClient GetHttpClient() => null;

            public override Library.SelveTor.Shared.Encryption.KeyChainHelper GetKeyChainHelper() => null;
        }
    }

    /// <summary>
    /// Guests' daily allowances on the stand-in device's storage; in the "Device" collection, as it sets the
    /// device's data folder.
    /// </summary>
    [Collection("Device")]
    public class StampsGuestAllowanceTests
    {
        /// <summary>
        /// Guests start with five checks a day. Each decrease takes one, and seven uses must still
        /// leave 0 rather than go negative.
        /// </summary>
        [Theory]
        [InlineData(0, 5)]
        [InlineData(3, 2)]
        [InlineData(7, 0)]
        public void Guest_stamp_checks_per_day(int checks, int remaining)
        {
            UseFreshDevice();
            for (int i = 0; i < checks; i++)
            {
                new SqlAnonStampValidateCounter().DecreaseUsageCounter();
            }
            Assert.Equal(remaining, new SqlAnonStampValidateCounter().GetRemainingUsages());
        }

        /// <summary>
        /// No views gives null rather than 0. Two views today and one yesterday gives 2, so
        /// yesterday's don't count. Expiring the token after one view makes today's count read 10.
        /// </summary>
        [Theory]
        [InlineData(0, 0, false, null)]
        [InlineData(2, 1, false, 2)]
        [InlineData(1, 0, true, 10)]
        public async System.Threading.Tasks.Task Guest_stamp_views_per_day(int viewsToday, int viewsYesterday, bool refused, int? expected)
        {
            UseFreshDevice();
            var database = await AnonArStampCountDatabase.Instance;
            for (int i = 0; i < viewsToday; i++)
            {
                await database.IncreaseCountByOneAsync(DateTime.Now);
            }
            for (int i = 0; i < viewsYesterday; i++)
            {
                await database.IncreaseCountByOneAsync(DateTime.Now.AddDays(-1));
            }
            if (refused)
            {
                await database.ExpireTokenAsync();
            }
            // Awaits the instance afresh, so the count must reflect every write made above.
            Assert.Equal(expected, await (await AnonArStampCountDatabase.Instance).GetTodayCountAsync());
        }

        private static void UseFreshDevice()
        {
            // Uses a new folder named with a fresh GUID on every call, so counters stored by an
            // earlier row aren't seen.
            StandIn.Device.DataDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stamps-tests-" + Guid.NewGuid().ToString("N"));
            _ = new Android.App.Application();
        }
    }
}
