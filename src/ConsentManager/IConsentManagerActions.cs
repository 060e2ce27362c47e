/*
 * Declares three consent actions: save all, select, and save per-item choices held in an
 * int-to-bool dictionary.
 */
using System.Collections.Generic;

namespace SelveTor.Droid.ConsentManager
{
    public interface IConsentManagerActions
    {
        void SaveConsentedToAll();
        void Select();
        void SaveConsented(Dictionary<int, bool> consentPreferences);
    }
}
