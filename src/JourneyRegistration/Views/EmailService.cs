/*
 * Opens the device email composer, prefilled with subject, body and recipients, through the MAUI
 * Email API.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using System.Collections.Generic;

namespace SelveTor.Droid.JourneyRegistration.Views
{
    public class EmailService
    {
        public async Task SendEmailAsync(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };

                // Awaiting inside the try keeps any failure here, so an unsupported device or any
                // other error ends silently and the caller cannot tell whether a draft was shown.
                await Email.Default.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device.
            }
            catch (Exception)
            {
            }
        }
    }
}
