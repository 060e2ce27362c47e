namespace SelveTor.Tests
{
    /// <summary>
    /// The start: App and the launcher route a fresh install (or a link with no item) to the landing page, and a
    /// kept login to home (with the app config's adverts, and the first start's cookie choice kept).
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Fresh_install_opens_the_landing_page()
        {
            using var phone = Phone.Start();

            Assert.Contains("=== MainLandingPageActivity ===", phone.Screen);
            Assert.Contains("#btn_login \"Log in\"", phone.Screen);
            Assert.Contains("#btn_register \"Register\"", phone.Screen);
            Assert.Contains("#btn_continue_as_guest \"Continue as guest\"", phone.Screen);

            // A link with no item to open is ignored.
            Assert.Contains("=== MainLandingPageActivity ===", phone.Do("start SplashActivity data=https://www.selvetor.example/track-your-item"));
            Assert.Contains("=== MainLandingPageActivity ===", phone.Do("start SplashActivity data=https://www.selvetor.example/collection"));
        }

        [Fact]
        public void A_kept_login_opens_home_on_the_next_start()
        {
            var phone = Phone.Start();
            phone.LogIn();
            phone.Do("tap \"Accept all\"");
            using var again = phone.Restart();

            Assert.Contains("=== OnboardingActivity ===", again.Screen);
            var home = again.Do("tap btn_close");
            Assert.Contains("=== HomeMainMenuActivity ===", home);
            Assert.Contains("#tv_card_title \"Track all your items in one place\"", home);
            Assert.Contains("#tv_card_title \"Set delivery preferences\"", home);
            Assert.DoesNotContain("We use cookies", home);
        }
    }
}
