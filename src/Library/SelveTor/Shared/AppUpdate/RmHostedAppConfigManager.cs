/*
 * Holds the hosted theme config as a lazily created singleton and exposes its values filtered by
 * active flags and time windows. It starts with an inactive default theme, so before Init the
 * flags are false and the strings are empty. Init swaps in a new config only when one is given.
 * Every getter reads DateTime.Now again, so results change as windows open and close without
 * another Init. Competition values also need an active theme and a non-blank competition URL from
 * the general settings manager.
 */
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Shared.LorviTra;

namespace Library.SelveTor.Shared.AppUpdate;

public class RmHostedAppConfigManager
{
    private static RmHostedAppConfigManager instance;
    private RmHostedAppConfig RmHostedAppConfig { get; set; }

    public bool IsThemeActive
    {
        get
        {
            if (RmHostedAppConfig?.Theme != null && RmHostedAppConfig.Theme.IsActive)
            {
                // Both bounds are inclusive and use local time; a null date makes the lifted
                // comparison false, so the theme counts as inactive.
                if (DateTime.Now >= RmHostedAppConfig?.Theme?.StartDateTime
                    && DateTime.Now <= RmHostedAppConfig?.Theme?.EndDateTime)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsCompetitionActive
    {
        get
        {
            if (IsThemeActive)
            {
                // The competition URL comes from the general settings manager, not from this
                // config, so a blank URL turns off the competition even when it is active here.
                if (RmHostedAppConfig?.Theme?.Competition != null
                    && RmHostedAppConfig.Theme.Competition.IsActive
                    && !string.IsNullOrWhiteSpace(LorviTraGeneralSettingsManager.Instance.RmHostedAppConfigCompetitionUrl))
                {
                    if (DateTime.Now >= RmHostedAppConfig?.Theme?.Competition?.StartDateTime
                        && DateTime.Now <= RmHostedAppConfig?.Theme?.Competition?.EndDateTime)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns null when the theme or its list is null. The filter is deferred, so IsThemeActive
    /// and the item windows are checked when the result is enumerated, not when the property is
    /// read.
    /// </summary>
    public IEnumerable<RmHostedAppConfigOverlayImage> OverlayImages =>
        RmHostedAppConfig?.Theme?.OverlayImages?.Where(x => IsThemeActive && x.IsActive
                && DateTime.Now >= x.StartDateTime && DateTime.Now <= x.EndDateTime);

    public IEnumerable<RmHostedAppConfigHomepageTickerMessage> HomepageTickerMessages =>
        RmHostedAppConfig?.Theme?.HomepageTickerMessages?.Where(x => IsThemeActive && x.IsActive && !string.IsNullOrWhiteSpace(x.Text)
                && DateTime.Now >= x.StartDateTime && DateTime.Now <= x.EndDateTime);

    /// <summary>
    /// The ?? applies inside the true branch, so an active theme with a null value also yields an
    /// empty string.
    /// </summary>
    public string HomepageTopImageUrl => IsThemeActive ? RmHostedAppConfig?.Theme?.HomepageTopImageUrl ?? string.Empty : string.Empty;
    public string HomepageAccentColour => IsThemeActive ? RmHostedAppConfig?.Theme?.HomepageAccentColour ?? string.Empty : string.Empty;
    public string HomepageGreeting => IsThemeActive ? RmHostedAppConfig?.Theme?.HomepageGreeting ?? string.Empty : string.Empty;
    public string CompetitionTitle => IsCompetitionActive ? RmHostedAppConfig?.Theme?.Competition?.Title ?? string.Empty : string.Empty;
    public string CompetitionUrl => IsCompetitionActive ? LorviTraGeneralSettingsManager.Instance.RmHostedAppConfigCompetitionUrl ?? string.Empty : string.Empty;

    /// <summary>
    /// MinValue start and end dates give windows that can never contain the current time, so the
    /// defaults stay inactive even if a flag were flipped.
    /// </summary>
    public RmHostedAppConfigManager()
    {
        RmHostedAppConfig = new RmHostedAppConfig
        {
            Theme = new RmHostedAppConfigTheme
            {
                IsActive = false,
                StartDateTime = DateTime.MinValue,
                EndDateTime = DateTime.MinValue,
                HomepageTopImageUrl = string.Empty,
                HomepageGreeting = string.Empty,
                HomepageAccentColour = string.Empty,
                HomepageTickerMessages = new List<RmHostedAppConfigHomepageTickerMessage>(),
                OverlayImages = new List<RmHostedAppConfigOverlayImage>(),
                Competition = new RmAppHostedAppConfigCompetition
                {
                    IsActive = false,
                    StartDateTime = DateTime.MinValue,
                    EndDateTime = DateTime.MinValue,
                    Title = string.Empty,
                },
            },
        };
    }

    /// <summary>
    /// A null config is ignored, so a failed or empty fetch keeps whatever was loaded before.
    /// </summary>
    public void Init(RmHostedAppConfig rmHostedAppConfig)
    {
        if (rmHostedAppConfig != null)
        {
            RmHostedAppConfig = rmHostedAppConfig;
        }
    }

    public static RmHostedAppConfigManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RmHostedAppConfigManager();
            }

            return instance;
        }
    }
}
