// Namespaces that files of the tracking screens import although the app's source uses
// none of their types; they are declared so those imports resolve.
namespace Library.CameraScanner.Droid.Helper { }
namespace Library.SelveTor.Portable.Enums.HitsAndGtmAnalytics { }
namespace Library.SelveTor.Portable.GtmModels { }
namespace Library.SelveTor.Portable.Interface { }
namespace Library.SelveTor.Portable.Managers { }
namespace Library.SelveTor.Portable.Managers.Click_And_Collect { }
namespace Library.SelveTor.Portable.Models.Ecommerce { }
namespace Library.SelveTor.Portable.Models.WebService.Args { }
namespace Library.SelveTor.Portable.NavigationCatalog { }
namespace Library.SelveTor.Portable.Service { }
namespace Library.SelveTor.Portable.Tealium.HITsAndGtms { }
namespace Library.SelveTor.Portable.Tealium.Models { }
namespace Library.SelveTor.Portable.Tealium.Types { }
namespace Library.SelveTor.Shared.CRM { }
namespace Library.SelveTor.Shared.Extensions { }
namespace Library.SelveTor.Shared.Manager { }
namespace Library.SelveTor.Shared.Tealium.HITsAndGtm { }
namespace SelveTor.Droid.Fragments.Help { }
namespace SelveTor.Droid.Helper { }
namespace SelveTor.Droid.Helpers.Rating { }
namespace SelveTor.Droid.Helpers.Survey { }
namespace SelveTor.Droid.Listeners { }
namespace SelveTor.Droid.tweetsharp { }
