/*
 * Decides between a flexible and an immediate in-app update prompt from server update settings,
 * keeping a countdown record in SQLite across app runs. Init copies the API values and view
 * through BaseInit and then calls the subclass Init. CheckUpdate creates the record the first time
 * an update is required; on a config version change it tightens the record by keeping the smaller
 * delays and counts. ShowWarning then prompts once the warning date arrives: flexible while
 * repeats remain, immediate after that. When no update is required the record is deleted, so the
 * next required update starts a fresh countdown.
 */
using Library.SelveTor.Portable.Models.SqlLite;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Shared.SqlLite;

namespace Library.SelveTor.Shared.AppUpdate;

public abstract class AppUpdateManagerBase<T>
{
    private readonly SqlAppUpdatesSettings sqlAppUpdatesSettingsService = new();
    private bool apiUpdateRequired;
    private int apiConfigVersion;
    private int apiWarningDelay;
    private int apiWarningRepeatDelay;
    private int apiWarningRepeatCount;
    /// <summary>
    /// Set by ShowWarning when the stored warning date is still in the future; exposed through
    /// IsIntervalWarningDelay.
    /// </summary>
    private bool intervalWarningDelay;

    protected abstract void Init();
    protected abstract void ShowFlexibleUpdate();
    protected abstract void ShowImmediateUpdate();

    public T CurrentView { get; set; }

    /// <summary>
    /// BaseInit must run first because the subclass Init may reach CheckUpdate, which reads the
    /// fields it fills.
    /// </summary>
    public void Init(T view, AppUpdateSettings apiResponseUpdateSettings)
    {
        BaseInit(view, apiResponseUpdateSettings);
        Init();
    }

    protected virtual bool IsUpdateRequired()
    {
        return apiUpdateRequired;
    }

    protected virtual bool IsIntervalWarningDelay()
    {
        return intervalWarningDelay;
    }

    protected virtual void CheckUpdate()
    {
        if (IsUpdateRequired())
        {
            var sqlUpdateSettings = sqlAppUpdatesSettingsService.Get();

            if (sqlUpdateSettings == null)
            {
                // First time
                sqlUpdateSettings = new AppUpdatesSettingsModel();
                sqlUpdateSettings.Id = 1;
                sqlUpdateSettings.ConfigVesion = apiConfigVersion;

                if (apiWarningDelay > 0)
                {
                    // Example: a delay of 3 on a Monday sets the first warning for Thursday; a
                    // delay of zero or less means today.
                    sqlUpdateSettings.WarningDate = DateTime.Today.AddDays(apiWarningDelay);
                }
                else
                {
                    sqlUpdateSettings.WarningDate = DateTime.Today;
                }

                sqlUpdateSettings.WarningRepeatDelay = apiWarningRepeatDelay;
                // Worked trace with an API count of 2: the stored count is 3. The first due check
                // shows a flexible prompt and drops it to 2, the next does the same to 1, and the
                // one after shows the immediate update.
                sqlUpdateSettings.WarningRepeatCount = apiWarningRepeatCount + 1; // this extra time is for apiWarningDelay use, in case it's not reset to 0 and the users comes within this time
                SaveToSql(sqlUpdateSettings);
            }
            else if (sqlUpdateSettings.ConfigVesion != apiConfigVersion)
            {
                // Config change
                sqlUpdateSettings.ConfigVesion = apiConfigVersion;
                // Each value is the smaller of stored and new, so a config change can only shorten
                // the wait or cut repeats, never extend them.
                sqlUpdateSettings.WarningRepeatDelay = Math.Min(sqlUpdateSettings.WarningRepeatDelay, apiWarningRepeatDelay);
                sqlUpdateSettings.WarningRepeatCount = Math.Min(sqlUpdateSettings.WarningRepeatCount, apiWarningRepeatCount);
                // Days left until the stored warning, floored at 0. Example: 5 days left with a
                // new API delay of 2 moves the warning to two days from today; a past date gives
                // 0, so today.
                int sqlUpdateWarningDelay = (int)Math.Max((sqlUpdateSettings.WarningDate - DateTime.Today).TotalDays, 0);
                sqlUpdateSettings.WarningDate = DateTime.Today.AddDays(Math.Min(sqlUpdateWarningDelay, apiWarningDelay));
                SaveToSql(sqlUpdateSettings);
            }

            // Runs on every check while an update is required, including when the record was
            // neither created nor changed.
            ShowWarning(sqlUpdateSettings);
        }
        else
        {
            // Clearing the record means a later required update begins again from the first-time
            // branch.
            sqlAppUpdatesSettingsService.Delete();
        }
    }

    private void BaseInit(T view, AppUpdateSettings apiResponseUpdateSettings)
    {
        CurrentView = view;
        apiUpdateRequired = apiResponseUpdateSettings.UpdateRequired;
        apiConfigVersion = apiResponseUpdateSettings.ConfigVersion;
        apiWarningDelay = apiResponseUpdateSettings.WarningDelay;
        apiWarningRepeatCount = apiResponseUpdateSettings.WarningRepeatCount;
        apiWarningRepeatDelay = apiResponseUpdateSettings.WarningRepeatDelay;
    }

    private void SaveToSql(AppUpdatesSettingsModel sqlModel)
    {
        sqlAppUpdatesSettingsService.Add(sqlModel);
    }

    private void ShowWarning(AppUpdatesSettingsModel sqlUpdateSettings)
    {
        // Only whole days are compared, so the warning is due any time on or after its date.
        if (sqlUpdateSettings.WarningDate.Date <= DateTime.Today.Date)
        {
            // While more than one repeat remains, the record is pushed forward by the repeat delay
            // and a flexible prompt is shown. At 1 or below the record is not changed, so every
            // later check shows the immediate update.
            if (sqlUpdateSettings.WarningRepeatCount > 1)
            {
                sqlUpdateSettings.WarningDate = DateTime.Today.AddDays(sqlUpdateSettings.WarningRepeatDelay);
                sqlUpdateSettings.WarningRepeatCount--;
                SaveToSql(sqlUpdateSettings);
                ShowFlexibleUpdate();
                return;
            }

            ShowImmediateUpdate();
        }
        else
        {
            intervalWarningDelay = true;
        }
    }
}
